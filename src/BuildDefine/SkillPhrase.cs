/*
 * The frames of a skill's effect track, in time order.
 */
using System;
using System.Collections.Generic;

namespace BuildDefine
{
    [Serializable]
    public class SkillPhrase
    {
        public List<SkillFrameInfo> partical_list;
    }
}
