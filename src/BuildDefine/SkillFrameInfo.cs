/*
 * One timed frame of a skill: when it happens, whether the target plays its hit reaction, and the
 * effects on the attacker and on the target.
 */
using System;

namespace BuildDefine
{
    [Serializable]
    public class SkillFrameInfo
    {
        /// <summary>
        /// Seconds from the start of the skill.
        /// </summary>
        public float time;
        public bool showHitAnim;
        public WoundType WoundType;
        public string attackerEffect;
        public string hitEffect;
    }
}
