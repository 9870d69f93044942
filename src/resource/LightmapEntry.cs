/*
 * Gives each lightmap owner a contiguous range of slots in one shared table of MAX_DATA entries
 * and rebuilds LightmapSettings.lightmaps from the visible entries. The expected order is Create
 * to reserve a range, SetData to fill it, SetLightmapProps to shift renderer indices into it, then
 * SetVisible to publish; Destroy frees the range. Slot usage, the list of created entries and the
 * staging table are static and shared by all entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using LightmapData = UnityEngine.LightmapData;

namespace resource
{
    public class LightmapEntry
    {
        public int DataStart { get { return _data_start; } }
        public bool IsCreated { get { return _is_created; } }
        public bool IsVisible { get { return _is_visible; } }

        private string _name;
        private int _data_start;
        private int _data_count;
        private LightmapData[] _data_arr;

        private bool _is_created;
        private bool _is_visible;

        const int MAX_DATA = 254;
        private static FlagArray _flag_list = new FlagArray(MAX_DATA);

        private static List<LightmapEntry> _created_list = new List<LightmapEntry>();
        private static LightmapData[] _all_datas = new LightmapData[MAX_DATA];
        private static UnityEngine.LightmapData _empty_data = new UnityEngine.LightmapData();
        private static List<MeshRenderer> _mr_list = new List<MeshRenderer>();

        /// <summary>
        /// At least one slot is always reserved, even when num_data is zero or less.
        /// </summary>
        public LightmapEntry(string name, int num_data)
        {
            if (num_data < 1)
                num_data = 1;

            _name = name;
            _data_start = -1;
            _data_count = num_data;
            _data_arr = new LightmapData[num_data];

            _is_created = false;
            _is_visible = false;
        }

        public override string ToString()
        {
            return string.Format("  name:{0}, data_start:{1}, data_count:{2}, is_created:{3}, is_visible:{4}",
                _name, _data_start, _data_count, _is_created, _is_visible);
        }

        public bool Create(bool raise_error)
        {
            if (!_is_created)
            {
                // Find's result is used as the first slot of a free run of _data_count slots, and
                // a negative value means no such run exists; on failure the entry stays uncreated,
                // and Create can be called again later.
                _data_start = _flag_list.Find(_data_count);
                if (_data_start >= 0)
                {
                    _is_created = true;
                    _created_list.Add(this);
                    _flag_list.Set(_data_start, _data_count, true);
                }
                else
                {
                    if (raise_error)
                    {
                        Log.LogError("LightmapEntry.Create failed! this:{0}", this);
                        Dump();
                    }
                }
            }
            return _is_created;
        }

        /// <summary>
        /// Frees the range but leaves LightmapSettings as it is until some entry's SetVisible
        /// change next runs Apply.
        /// </summary>
        public void Destroy()
        {
            if (_is_created)
            {
                _is_created = false;
                _created_list.Remove(this);
                _flag_list.Set(_data_start, _data_count, false);
            }
        }

        /// <summary>
        /// Only stores the data; it reaches LightmapSettings when a SetVisible change next runs
        /// Apply, so data should be set before the entry is made visible.
        /// </summary>
        public void SetData(int idx, LightmapData data)
        {
            if (!_is_created)
            {
                Log.LogError("LightmapEntry.SetData, 当前无效");
                return;
            }
            _data_arr[idx] = data;
        }

        public void SetData(int idx, LightmapDataBehaviour bhv)
        {
            LightmapData data = new LightmapData();
            data.lightmapFar = bhv.far;
            data.lightmapNear = bhv.near;
            SetData(idx, data);
        }

        public void SetVisible(bool visible)
        {
            if (!_is_created)
            {
                Log.LogError("LightmapEntry.Apply, 当前无效");
                return;
            }

            if (_is_visible != visible)
            {
                _is_visible = visible;
                Apply();
            }
        }

        /// <summary>
        /// Adds the range start to every light-mapped MeshRenderer's lightmapIndex, inactive ones
        /// included, turning local indices into indices of the shared table; an index outside the
        /// table, such as -1 or 255 for no light map, is left as it is. Running it twice on one
        /// object shifts them twice. Example: with data_start 4, index 1 becomes 5.
        /// </summary>
        public void SetLightmapProps(GameObject go)
        {
            if (!_is_created)
            {
                Log.LogError("LightmapEntry.SetLightmapProps, 当前无效");
                return;
            }

            go.GetComponentsInChildren<MeshRenderer>(true, _mr_list);
            foreach (var mr in _mr_list) {
                if (mr.lightmapIndex >= 0 && mr.lightmapIndex < MAX_DATA)
                    mr.lightmapIndex += _data_start;
            }
            _mr_list.Clear();
        }

        // 把所有已经创建的deps应用一下, 可见的可以被保留;
        private static void Apply()
        {
            // Every slot is first reset to empty so hidden and destroyed ranges go blank, visible
            // ranges are copied in, and the array is cut after the highest visible slot. Example:
            // with A at slot 0 with 2 slots visible and B at slot 2 with 3 slots hidden, 2 entries
            // are published; if only B is visible, 5 entries are published with slots 0 and 1
            // empty; if nothing is visible, an empty array is published.
            int max_idx = -1;
            for (int i = 0; i < _all_datas.Length; ++i) {
                _all_datas[i] = _empty_data;
            }
            for (int i = 0; i < _created_list.Count; ++i)
            {
                LightmapEntry entry = _created_list[i];
                if (!entry._is_visible)
                    continue;
                for (int j = 0; j < entry._data_count; ++j)
                {
                    int idx = entry._data_start + j;
                    _all_datas[idx] = entry._data_arr[j];
                    if (idx > max_idx) max_idx = idx;
                }
            }
            int cur_length = max_idx + 1;
            LightmapData[] cur_datas = new LightmapData[cur_length];
            for (int i = 0; i < cur_length; ++i) {
                cur_datas[i] = _all_datas[i];
            }
            LightmapSettings.lightmaps = cur_datas;
        }

        public static void Dump()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("LightmapEntry.Dump\n");
            foreach (var entry in _created_list)
            {
                sb.AppendFormat("  {0}\n", entry);
            }
            Log.LogInfo(sb.ToString());
        }
    }
}
