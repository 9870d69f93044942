/*
 * A skill made in the skill effect editor: its total time and its effect frames.
 */
using System;

namespace BuildDefine
{
    [Serializable]
    public class SkillConfig
    {
        /// <summary>
        /// Whole skill length in seconds.
        /// </summary>
        public float time;
        public SkillPhrase skill_phrase;
    }
}
