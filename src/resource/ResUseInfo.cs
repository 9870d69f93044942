/*
 * Groups Unity objects under resource names and totals their runtime memory. ResUseMap hands out
 * one ResUseInfo per name, and each ResUseInfo keeps a distinct object list whose sizes Size adds
 * up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using UnityEngine;

namespace resource
{
    public class ResUseInfo
    {
        // 资源名
        string _name;
        // 资源列表
        List<UnityEngine.Object> _objs;
        public ResUseInfo(string name)
        {
            _name = name;
            _objs = new List<UnityEngine.Object>();
        }

        public void AddObj(UnityEngine.Object obj)
        {
            // Null objects and repeats are skipped, so each object counts once per name; Contains
            // scans the whole list.
            if (obj != null && !_objs.Contains(obj))
            {
                _objs.Add(obj);
            }
        }

        public List<UnityEngine.Object> GetObjs()
        {
            // Returns the stored list itself, so a caller's changes alter this record.
            return _objs;
        }

        public int Size()
        {
            int size = 0;
            foreach (UnityEngine.Object o in _objs)
            {
                // The total is recomputed through the profiler on every call and summed in an int.
                size += Profiler.GetRuntimeMemorySize(o);
            }
            return size;
        }
    }

    public class ResUseMap
    {
        // 资源表
        Dictionary<string, ResUseInfo> _maps;
        public ResUseMap()
        {
            _maps = new Dictionary<string, ResUseInfo>();
        }

        public Dictionary<string, ResUseInfo> GetDict()
        {
            return _maps;
        }

        /// <summary>
        /// The same name always yields the same instance; the first request creates and stores it.
        /// </summary>
        public ResUseInfo GetOrCreate(string name)
        {
            ResUseInfo info;
            if (!_maps.TryGetValue(name, out info)) 
            {
                info = new ResUseInfo(name);
                _maps.Add(name, info);
            }
            return info;
        }
    }
}
