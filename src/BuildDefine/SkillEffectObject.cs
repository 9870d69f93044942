/*
 * Asset holding one skill config, looked up by the asset's name.
 */
namespace BuildDefine
{
    public class SkillEffectObject : UnityEngine.ScriptableObject
    {
        public SkillConfig obj;
    }
}
