/*
 * Loading runs as a coroutine: CollectSubItems fetches the scene XML (parsed once and cached per
 * path), the walkable-area mask, one prefab bundle per distinct prefab path, the near and far
 * light-map bundles and the mini-map texture. It then creates every described object under a new
 * root parked far below the origin. Objects hang under per-group roots, so the first time Visible
 * turns true those groups can be statically batched and light maps assigned, once only. After
 * that, Visible moves the root, applies the scene's fog and ambient light, and switches light-map
 * slots and objects tagged Light together. Progress, resource use and dependency lists are read
 * from the same lists (_go_inst, _lm_inst, _all_bundles) that loading fills, and Destroy releases
 * them all.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;

namespace resource
{
    /// <summary>
    /// Before loading only _alive, the visibility flags and the two dont_ switches hold state; the
    /// lists, root and XML info are filled by CollectSubItems and set back to null by Unload.
    /// </summary>
    public class SceneBundle2 : BaseBundle
    {
        private bool _alive;

        /// <summary>
        /// Same as the two-argument constructor with is_fastest false.
        /// </summary>
        [System.Obsolete("别在用这个了")]
        public SceneBundle2(string config) :
            this(config, false)
        {
            
        }

        /// <summary>
        /// is_fastest is kept in _is_fastest: when false each bundle request is awaited before the
        /// next is made, when true all are requested first and awaited together in the creation
        /// loop.
        /// </summary>
        public SceneBundle2(string config, bool is_fastest) :
            base(config, is_fastest, false)
        {
            _alive = true;
        }

        public bool Alive
        {
            get
            {
                return _alive;
            }
        }

        /// <summary>
        /// Clears _alive so CollectResUse reports nothing, resets both visibility flags so a later
        /// show would redo the first-show work, and frees everything through Unload.
        /// </summary>
        public void Destroy()
        {
            _alive = false;
            _visible = false;
            _init_show = false;

            Unload();
        }

        /// <summary>
        /// Global switches shared by all scenes: use_fog can veto fog everywhere, has_fog records
        /// whether the last applied scene settings asked for fog, and use_batch enables static
        /// batching on first show.
        /// </summary>
        public static bool use_fog = true;
        public static bool has_fog = false;

        public static bool use_batch = true;

        private bool _visible;
        private bool _init_show;

        /// <summary>
        /// Must be set before loading starts: dont_load_mask skips the mask download,
        /// dont_create_go stops after the downloads so no root or objects are built.
        /// </summary>
        public bool dont_load_mask;
        public bool dont_create_go;

        /// <summary>
        /// Hidden scenes stay active but are moved 2000 units down instead of being deactivated;
        /// only the root moves, so child local positions stay as read from the XML.
        /// </summary>
        private static Vector3 _hidden_pos = new Vector3(0f, -2000f, 0f);
        private static Vector3 _visible_pos = Vector3.zero;

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                // Assigning the current value returns at once, so first-show work and render
                // settings run only on a real change.
                if (_visible != value)
                {
                    _visible = value;

                    if (_visible)
                    {
                        // Light-map assignment and static batching run once per load, because
                        // batching merges the meshes of each group into combined meshes.
                        if (!_init_show)
                        {
                            _init_show = true;
                            InitLightmaps();

                            // Each group root from GetCombineParent is batched on its own, and
                            // only with more than one direct child; objects without a group sit
                            // under _root and are never batched, and low-memory devices skip
                            // batching entirely.
                            if (use_batch)
                            {
								if(!QualityUtils.IsLowMem)
								{
	                                foreach (GameObject root in _combine_roots)
	                                {
	                                    if (root.transform.childCount > 1)
	                                    {
	                                        GameObject[] go = GetCombineChildren(root);
	                                        StaticBatchingUtility.Combine(go, root);
	                                    }
	                                }
								}
                            }
                        }

                        // Render settings are global, so showing this scene overwrites the fog and
                        // ambient light any other scene set.
                        _root.transform.position = _visible_pos;
                        SetRenderSettings();
                        EnableLightmaps(true);
                        EnableLights(true);
                    }
                    else
                    {
                        // Hiding leaves render settings as they are; the next scene shown applies
                        // its own.
                        _root.transform.position = _hidden_pos;
                        EnableLightmaps(false);
                        EnableLights(false);
                    }
                }
            }
        }

        /// <summary>
        /// Shared buffer so GetCombineChildren needs no new list per call; it is cleared after use
        /// so no references outlive the call.
        /// </summary>
        static List<MeshFilter> s_mf_list = new List<MeshFilter>();
        /// <summary>
        /// Collects every object under root that has a MeshFilter, inactive ones included, as the
        /// array StaticBatchingUtility.Combine takes.
        /// </summary>
        GameObject[] GetCombineChildren(GameObject root)
        {
            List<MeshFilter> mf_list = s_mf_list;

            mf_list.Clear();
            root.GetComponentsInChildren<MeshFilter>(true, mf_list);

            GameObject[] ret_go = new GameObject[mf_list.Count];
            for (int i = 0; i < mf_list.Count; i++)
            {
                ret_go[i] = mf_list[i].gameObject;
            }

            mf_list.Clear();
            return ret_go;
        }

        /// <summary>
        /// _lm_entry stays null when the scene has no light maps, so this does nothing then.
        /// </summary>
        void EnableLightmaps(bool bShow)
        {
            if (_lm_entry != null)
            {
                _lm_entry.SetVisible(bShow);
            }

        }

        /// <summary>
        /// Without an rs element the scene gets no fog and white ambient light, and has_fog keeps
        /// its previous value.
        /// </summary>
        void SetRenderSettings()
        {
            if (_xml_info.render_settings != null)
            {
                _xml_info.render_settings.Apply();
            }
            else
            {
                RenderSettings.fog = false;

                RenderSettings.ambientLight = Color.white;
            }
        }

        /// <summary>
        /// Toggles every object whose tag was recorded as Light at creation; the existence check
        /// skips objects already destroyed.
        /// </summary>
        void EnableLights(bool active)
        {
            for (int i = 0; i < _go_inst.Count; i++)
            {
                GoInst inst = _go_inst[i];

                if (inst.tag == "Light")
                {
                    GameObject go = inst.go;

                    if (go)
                        go.SetActive(active);
                }
            }
        }

        /// <summary>
        /// The root exists only when dont_create_go was false; otherwise this returns null.
        /// </summary>
        protected override Object OnBuild()
        {
            return _root;
        }

        public GameObject GetRoot()
        {
            return _root;
        }

        /// <summary>
        /// Copies the pose of the scene's own Main Camera object onto t; when none exists it logs
        /// an error and leaves t untouched.
        /// </summary>
        public void SetMainCameraPos(Transform t)
        {
            GameObject cam_go = Find("Main Camera", true);
            if (cam_go != null)
            {
                t.position = cam_go.transform.position;
                t.rotation = cam_go.transform.rotation;
            }
        }

        /// <summary>
        /// GameObject.Find with a path only matches active objects, and name is the path below the
        /// root, so an object placed under a group root needs "group/name".
        /// </summary>
        public GameObject Find(string name, bool raise_error)
        {
            GameObject go = GameObject.Find(_root.name + "/" + name);

            if (raise_error && go == null)
                Log.LogError("cant find name:" + name);

            return go;
        }

        /// <summary>
        /// May be the cached instance shared with other loads of the same scene, so it must not be
        /// changed.
        /// </summary>
        XmlInfo _xml_info;
        LightmapEntry _lm_entry;
        DownloadItem _mask;

        /// <summary>
        /// _go_inst follows _xml_info.go_infos index for index, which AddSmallMapCamera relies on;
        /// _lm_inst follows lm_infos the same way and gives the light-map slot order.
        /// </summary>
        List<GoInst> _go_inst;
        List<LmInst> _lm_inst;

        /// <summary>
        /// Unlike the other bundles it is created directly rather than through BundleManager.
        /// </summary>
        SingleBundle _smap_tex_bundle;

        Camera _smap_camera;

        const long MAX_MS_PER_FRAME = 5;

        /// <summary>
        /// Parsed XML shared across instances and keyed by download path, constructed with 10, so
        /// reloading a recently used scene skips both download and parsing.
        /// </summary>
        static CachedDictionary<string, XmlInfo> s_xml_cache = new CachedDictionary<string, XmlInfo>(10);

        /// <summary>
        /// The XML comes first because every later step reads it; then the mask, prefabs, light
        /// maps and mini-map texture are requested, and objects are created last as their bundles
        /// finish.
        /// </summary>
        protected override IEnumerator CollectSubItems()
        {
            // The lower-cased config is the base of every derived path: for "12_a" the XML is
            // scenes/12_a.xml, light maps are 12_a-<near>.lm and the mini-map is 12_a.tex.
            string res_name = _config.ToLower();
            string xml_name = "scenes/" + res_name + ".xml";
            LogLoad("load xml:{0}", xml_name);
            yield return Task.Call(LoadXml(xml_name));

            if (!dont_load_mask)
            {
                // The mask number is the text before the first underscore, so "12_a" gives
                // shield/12.shield; a config without an underscore, or with non-numeric text
                // there, throws here.
                int scene_num = int.Parse(res_name.Substring(0, res_name.IndexOf('_')));
                string mask_name = "shield/" + scene_num + ".shield";
                LogLoad("load mask:{0}", mask_name);
                _mask = AddDownload(mask_name);

                // The mask is always awaited, whatever is_fastest says.
                while (!_mask.IsDone)
                    yield return null;
            }

            _go_inst = new List<GoInst>();
            _lm_inst = new List<LmInst>();
            _all_bundles = new List<BaseBundle>();
            _num_bundle_loaded = 0;
            _num_go_created = 0;

            LogLoad("load bundles");
            // Maps each prefab path to its bundle so objects sharing a prefab share one bundle and
            // one request.
            Dictionary<string, PrefabBundle> dicPath = new Dictionary<string, PrefabBundle>();
            foreach (GoInfo go_info in _xml_info.go_infos)
            {
                GoInst inst = new GoInst();
                inst.info = go_info;
                _go_inst.Add(inst);

                if (go_info.prefab != null)
                {
                    if (!dicPath.TryGetValue(go_info.prefab, out inst.bundle))
                    {
                        string file_name = PrefabBundle.GetResName(go_info.prefab);

                        PrefabBundle bundle = BundleManager.GetBundle(file_name, _is_fastest, typeof(PrefabBundle), "ScenePrefabBundle") as PrefabBundle;
                        dicPath.Add(go_info.prefab, bundle);
                        inst.bundle = bundle;
                        // state 0 marks a bundle whose objects are not created yet; the creation
                        // loop sets it to 1 once it has handled the bundle.
                        bundle.NeedInitGo = false;
                        bundle.state = 0;
                        _all_bundles.Add(bundle);

                        if (!_is_fastest)
                        {
                            while (!bundle.IsDone)
                                yield return null;
                        }

                        // Yields a frame when the download manager reports many new requests this
                        // frame, so requests spread over frames.
                        if (DownloadManager.IsTooManyNewItemsThisFrame)
                            yield return null;
                    }
                }
            }

            LogLoad("load lightmaps");
            foreach (LightmapInfo lm_info in _xml_info.lm_infos)
            {
                LmInst lm_inst = new LmInst();
                _lm_inst.Add(lm_inst);

                if (lm_info.near != null)
                {
                    // A lightmap element may name a near texture, a far one or both; each becomes
                    // its own bundle, and both sit in the same LmInst so one slot gets both.
                    string lm_name = res_name + "-" + lm_info.near + ".lm";
                    SingleBundle smap_bundle = lm_inst.near_bundle = BundleManager.GetBundle<SingleBundle>(lm_name, _is_fastest);
                    _all_bundles.Add(lm_inst.near_bundle);

                    if (!_is_fastest)
                    {
                        while (!smap_bundle.IsDone)
                            yield return null;
                    }
                }
                if (lm_info.far != null)
                {
                    string lm_name = res_name + "-" + lm_info.far + ".lm";
                    SingleBundle smap_bundle = lm_inst.far_bundle = BundleManager.GetBundle<SingleBundle>(lm_name, _is_fastest);
                    _all_bundles.Add(lm_inst.far_bundle);

                    if (!_is_fastest)
                    {
                        while (!smap_bundle.IsDone)
                            yield return null;
                    }
                }

                if (DownloadManager.IsTooManyNewItemsThisFrame)
                    yield return null;
            }

            // Only present when some go element gave width and height along with a camera.
            if (_xml_info.smap_info != null)
            {
                LogLoad("load small map");
                string smap_name = res_name + ".tex";
                _smap_tex_bundle = new SingleBundle(smap_name, _is_fastest);
                _all_bundles.Add(_smap_tex_bundle);

                if (!_is_fastest)
                {
                    while (!_smap_tex_bundle.IsDone)
                        yield return null;
                }
            }

            if (!dont_create_go)
            {
                // The root starts hidden, and _visible is reset so the first Visible = true runs
                // the first-show work.
                _root = new GameObject(_xml_info.scene_name);
                _root.transform.position = _hidden_pos;

                _combine_roots = new List<GameObject>();

                _visible = false;
                LogLoad("wait bundles");
                // Polls all bundles each frame; each bundle that has just finished gets state 1
                // and its objects are created, so objects appear in completion order, not XML
                // order. Light-map and mini-map bundles match no GoInst and, as GetTotal leaves
                // them out, are not counted. The loop ends after a pass that finds every bundle
                // done.
                while (true)
                {
                    bool has_not_done = false;

                    foreach (BaseBundle bundle in _all_bundles)
                    {
                        if (!bundle.IsDone)
                        {
                            has_not_done = true;
                            continue;
                        }

                        if (bundle.state == 1)
                            continue;

                        bundle.state = 1;

                        if (bundle is PrefabBundle)
                            ++_num_bundle_loaded;

                        bool is_first = true;
                        foreach (GoInst inst in _go_inst)
                        {
                            if (inst.bundle == bundle && inst.go == null)
                            {
                                CreateGo(inst, is_first);
                                is_first = false;
                            }
                        }

                        // The frame-time check comes after each bundle's objects are created, not
                        // after each object.
                        if (FrameTime.IsFrameTimeout)
                        {
                            yield return null;
                        }
                    }

                    if (!has_not_done)
                        break;

                    yield return null;
                }

                LogLoad("create remain gos");

                // Objects left here are those without a prefab; they become empty GameObjects with
                // only name, transform and possibly a camera.
                foreach (GoInst inst in _go_inst)
                {
                    if (inst.go == null)
                    {
                        CreateGo(inst, false);

                        if (FrameTime.IsFrameTimeout)
                        {
                            yield return null;
                        }
                    }
                }

                // Runs after all objects exist, since it looks up the object that holds the
                // mini-map camera.
                if (_xml_info.smap_info != null)
                {
                    LogLoad("add small-map camera");
                    AddSmallMapCamera();
                }

                LogLoad("done");
            }
        }

        /// <summary>
        /// Does nothing before CollectSubItems has created the bundle list.
        /// </summary>
        protected override void OnSpeedUp()
        {
            if (_all_bundles != null)
            {
                foreach (BaseBundle bundle in _all_bundles)
                {
                    bundle.Speedup();
                }
            }
        }

        /// <summary>
        /// Appends this scene's resource paths to the caller's list: the mask path, each prefab
        /// resource not already in the list, then light-map and mini-map names derived as in
        /// CollectSubItems. Needs loading to have run, since it reads _go_inst and _xml_info.
        /// </summary>
        public void GetDependRes(List<string> list)
        {
            string from_res_name = _config.ToLower();

            if (_mask != null)
            {
                list.Add(_mask.info.rel_pathname);
            }

            foreach (GoInst inst in _go_inst)
            {
                if (inst.info.prefab != null)
                {
                    string prefab_res_name = PrefabBundle.GetResName(inst.info.prefab);
                    if (!list.Contains(prefab_res_name))
                    {
                        list.Add(prefab_res_name);
                    }
                }
            }

            foreach (LightmapInfo lm_info in _xml_info.lm_infos)
            {
                if (lm_info.near != null)
                {
                    string lm_res_name = from_res_name + "-" + lm_info.near + ".lm";
                    list.Add(lm_res_name);
                }
                if (lm_info.far != null)
                {
                    string lm_res_name = from_res_name + "-" + lm_info.far + ".lm";
                    list.Add(lm_res_name);
                }
            }

            if (_xml_info.smap_info != null)
            {
                string smap_res_name = from_res_name + ".tex";
                list.Add(smap_res_name);
            }
        }

        void LogLoad(string fmt, params object[] args)
        {
        }

        /// <summary>
        /// Builds the object for one GoInst, or reuses inst.go if set, then applies the XML
        /// description. A failed build is logged and replaced by an empty GameObject, so inst.go is
        /// never null afterwards.
        /// </summary>
        void CreateGo(GoInst inst, bool is_first)
        {
            GameObject go = inst.go;
            GoInfo go_info = inst.info;

            if (go == null)
            {
                if (inst.bundle != null)
                {
                    inst.go = go = inst.bundle.Build() as GameObject;
                    if (go == null)
                    {
                        Log.LogError("Can not build go! bundle:{0}", inst.bundle);
                    }
                }

                if (go == null)
                {
                    inst.go = go = new GameObject();
                }
            }

            GameObject combine_parent = GetCombineParent(go_info);

            // The XML name wins; otherwise the prefab path becomes the name.
            if (go_info.name != null)
                go.name = go_info.name;
            else
                go.name = go_info.prefab;

            // Switches are applied only when both the attribute and the component exist; the bool
            // casts use Unity's existence check on the component.
            if (go_info.mr_enabled != null && (bool)go.renderer)
                go.renderer.enabled = (bool)go_info.mr_enabled;
            if (go_info.mc_enabled != null && (bool)go.collider)
                go.collider.enabled = (bool)go_info.mc_enabled;

            Transform trans = go.transform;
            // Parenting comes first, so pos and scale are local to the group root or _root; rot is
            // written as a world rotation, which equals the local one because root and group roots
            // are unrotated.
            trans.parent = combine_parent.transform;
            trans.localPosition = go_info.pos;
            if (trans.rotation != go_info.rot)
            {
                trans.rotation = go_info.rot;
            }
            if (trans.localScale != go_info.scale)
            {
                trans.localScale = go_info.scale;
            }

            // Cached so EnableLights can find lights without reading tags again.
            inst.tag = go.tag;

            // Light objects stay inactive until the scene is shown; every other object is
            // activated even if its prefab was saved inactive.
            if (inst.tag == "Light")
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
            }

            if (go_info.camera_info != null)
            {
                AddCamera(go, go_info.camera_info);
            }

            // Counts toward GetLoaded at a fifth of a unit per object.
            _num_go_created++;
        }

        static List<MeshCollider> s_mc_list = null; 

        /// <summary>
        /// Calls are dropped unless UNITY_EDITOR is defined. Checks objects whose names start with
        /// "assets_" and lack "collider", logging an error when a child MeshCollider is non-convex;
        /// the Find result becomes a bool through Unity's existence check.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        void CheckGo(GameObject go)
        {
            string str = go.name;
            if (!str.StartsWith("assets_"))
                return;

            if (str.Contains("collider"))
                return;

            {
                if(s_mc_list == null)
                    s_mc_list = new List<MeshCollider>();
                
                List<MeshCollider> mc_list = s_mc_list;

                go.GetComponentsInChildren<MeshCollider>(true, mc_list);
                if (mc_list.Count > 0)
                {
                    bool non_convex = mc_list.Find(x => !x.convex);
                    if (non_convex)
                    {
                        Log.LogError("go 中包含碰撞体, go:{0}", go);
                    }
                }

                mc_list.Clear();
            }
        }

        /// <summary>
        /// Objects with a group attribute share one child of _root with that name, created on first
        /// use at zero local position and rotation; others go straight under _root. The lookup
        /// scans _combine_roots linearly.
        /// </summary>
        GameObject GetCombineParent(GoInfo info)
        {
            if (info.group != null)
            {
                string name = info.group;
                foreach (GameObject new_go in _combine_roots)
                {
                    if (new_go.name == name)
                        return new_go;
                }

                GameObject combine_go = new GameObject(name);
                combine_go.transform.parent = _root.transform;
                combine_go.transform.localPosition = Vector3.zero;
                combine_go.transform.localRotation = Quaternion.identity;
                _combine_roots.Add(combine_go);

                return combine_go;
            }
            else
            {
                return _root;
            }
        }

        /// <summary>
        /// Runs once, on first show, after all objects exist. Each LmInst fills one slot of a new
        /// LightmapEntry in XML order, then each enabled MeshRenderer under the root is matched to
        /// an lm_attrib by a key from GameObjectUtils.GetLightmapKey.
        /// </summary>
        void InitLightmaps()
        {
            Log.AddTempLog("_lm_infos:{0}", _lm_entry);

            int num_lms = _lm_inst.Count;
            if (num_lms == 0)
                return;

            // If Create fails, no renderer gets a light-map index.
            _lm_entry = new LightmapEntry("SceneBundle-" + _config, num_lms);
            if (!_lm_entry.Create(true))
                return;

            for (int i = 0; i < num_lms; i++)
            {
                LmInst inst = _lm_inst[i];
                LightmapData data = new LightmapData();

                if (inst.near_bundle != null)
                {
                    data.lightmapNear = inst.near_bundle.Build() as Texture2D;
                }
                if (inst.far_bundle != null)
                {
                    data.lightmapFar = inst.far_bundle.Build() as Texture2D;
                }

                _lm_entry.SetData(i, data);
            }

            // Numbers each created object 1, 2, 3 and so on in _go_inst order; GetLightmapKey
            // receives this map together with the renderer.
            Dictionary<Transform, int> go_map = new Dictionary<Transform, int>();
            foreach (GoInst inst in _go_inst)
            {
                if (inst.go)
                {
                    int num_found = go_map.Count + 1;
                    go_map.Add(inst.go.transform, num_found);
                }
            }

            // Scene-local indices are shifted by the entry's first slot: with DataStart 4 and
            // attrib.index 1 the renderer uses light map 5.
            int offset = _lm_entry.DataStart;
            // Without includeInactive, renderers on inactive objects are skipped; light objects
            // are still inactive here because Visible calls EnableLights afterwards.
            MeshRenderer[] m_arr = _root.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < m_arr.Length; i++)
            {
                MeshRenderer m = m_arr[i];

                if (!m.enabled)
                {
                    continue;
                }

                string key = GameObjectUtils.GetLightmapKey(m, go_map);

                LightmapAttribInfo attrib = null;
                if (_xml_info.lm_attribs.TryGetValue(key, out attrib))
                {
                    m.lightmapIndex = attrib.index + offset;
                    m.lightmapTilingOffset = attrib.offset;
                }
                else
                {
                    // 255 is the value Unity treats as not light-mapped.
                    m.lightmapIndex = 255;
                }
            }
        }

        public bool HasProgress
        {
            get
            {
                return _xml_info != null;
            }
        }

        /// <summary>
        /// One unit per distinct prefab plus a fifth per object: 10 prefabs and 50 objects give 10
        /// + 50 / 5 = 20. Before the XML is parsed it returns 300 while GetLoaded returns 0.
        /// </summary>
        public override float GetTotal()
        {
            if (_xml_info == null)
                return 300.0f;

            int num_prefabs = _xml_info.prefab_names.Count;
            int num_gos = _xml_info.go_infos.Count;
            return num_prefabs + num_gos / 5.0f;
        }

        /// <summary>
        /// Same weighting as GetTotal: 4 prefab bundles marked done and 25 objects created give 4 +
        /// 25 / 5 = 9.
        /// </summary>
        public override float GetLoaded()
        {
            if (_xml_info == null)
                return 0.0f;

            return _num_bundle_loaded + _num_go_created / 5.0f;
        }

        /// <summary>
        /// Reports the bundles' own use, then every mesh referenced by a MeshFilter or
        /// SkinnedMeshRenderer under the root, inactive objects included; reports nothing once
        /// Destroy has run.
        /// </summary>
        public override void CollectResUse(ResUseInfo info)
        {
            if (!_alive)
                return;
            
            if (_all_bundles != null)
            {
                foreach (BaseBundle bundle in _all_bundles)
                {
                    bundle.CollectResUse(info);
                }
            }

            List<Component> com = new List<Component>();
            _root.GetComponentsInChildren<Component>(true, com);
            foreach (Component c in com)
            {
                MeshFilter mf = c as MeshFilter;
                if (mf != null)
                {
                    info.AddObj(mf.sharedMesh);
                    continue;
                }

                SkinnedMeshRenderer smr = c as SkinnedMeshRenderer;
                if (smr != null)
                {
                    info.AddObj(smr.sharedMesh);
                    continue;
                }
            }
        }

        /// <summary>
        /// Drops every reference loading filled, destroys the light-map entry and the root with all
        /// its objects, and stops sub-loads still running; the parsed XmlInfo stays in s_xml_cache.
        /// </summary>
        void Unload()
        {
            _xml_info = null;
            if (_lm_entry != null)
            {
                _lm_entry.Destroy();
                _lm_entry = null;
            }
            _mask = null;
            _go_inst = null;
            _lm_inst = null;

            _smap_tex_bundle = null;
            _smap_camera = null;

            _all_bundles = null;
            _num_bundle_loaded = 0;
            _num_go_created = 0;
            if (_root)
            {
                Object.Destroy(_root);
                _root = null;
            }

            _combine_roots = null;

            StopSubItems();
        }

        List<BaseBundle> _all_bundles;
        int _num_bundle_loaded;
        int _num_go_created;

        GameObject _root;
        List<GameObject> _combine_roots;

        /// <summary>
        /// Runtime pairing for one go element: its description, the shared prefab bundle (null
        /// without a prefab), the created object and its tag.
        /// </summary>
        class GoInst
        {
            public GoInfo info;

            public PrefabBundle bundle;

            public GameObject go;

            public string tag;
        }

        /// <summary>
        /// Light-map bundles for one lightmap element; either may be null.
        /// </summary>
        class LmInst
        {
            public SingleBundle near_bundle;
            public SingleBundle far_bundle;
        }

        /// <summary>
        /// One parsed go element; mr_enabled and mc_enabled stay null when the attribute is absent,
        /// leaving the prefab's setting alone.
        /// </summary>
        class GoInfo
        {
            public string name;

            public string prefab;

            public Vector3 pos;

            public Quaternion rot;

            public Vector3 scale;

            public bool? mr_enabled;

            public bool? mc_enabled;

            public string group;

            /// <summary>
            /// True only when no scale axis is negative; zero counts as positive.
            /// </summary>
            public bool IsScalePositive
            {
                get
                {
                    return scale.x >= 0 && scale.y >= 0 && scale.z >= 0;
                }
            }

            public CameraInfo camera_info;
        }

        class LightmapInfo
        {
            public int index;
            public string near;
            public string far;
        }

        /// <summary>
        /// Links a renderer key to its scene-local light-map index and the tiling and offset
        /// written to lightmapTilingOffset.
        /// </summary>
        class LightmapAttribInfo
        {
            public string key;

            public int index;

            public Vector4 offset;
        }

        class MyRenderSettings
        {
            public bool fog;
            public FogMode fogMode;
            public Color fogColor;
            public float fogDensity;
            public float fogStartDistance;
            public float fogEndDistance;

            public Color ambientLight;

            /// <summary>
            /// Records the scene's fog request in the static has_fog, writes fog parameters only
            /// when fog is requested, and enables fog only if use_fog allows it, so use_fog = false
            /// turns fog off for every scene while has_fog still reflects the scene.
            /// </summary>
            public void Apply()
            {
                has_fog = fog;
                if (has_fog)
                {
                    RenderSettings.fogMode = fogMode;
                    RenderSettings.fogColor = fogColor;
                    RenderSettings.fogDensity = fogDensity;
                    RenderSettings.fogStartDistance = fogStartDistance;
                    RenderSettings.fogEndDistance = fogEndDistance;
                }

                RenderSettings.fog = use_fog && has_fog;

                RenderSettings.ambientLight = ambientLight;
            }
        }

        /// <summary>
        /// Mini-map view size in pixels; go_info is the go element carrying the mini-map camera.
        /// </summary>
        class SmallMapInfo
        {
            public GoInfo go_info;

            public int width;
            public int height;
        }

        /// <summary>
        /// Absent values stay 0; AddCamera treats fov 0 as a request for an orthographic camera.
        /// </summary>
        class CameraInfo
        {
            public float fov;
            public float size;
        }

        /// <summary>
        /// prefab_names is a set, so each prefab path counts once in GetTotal.
        /// </summary>
        class XmlInfo
        {
            public string scene_name;

            public List<GoInfo> go_infos = new List<GoInfo>();
            public HashSet<string> prefab_names = new HashSet<string>();

            public List<LightmapInfo> lm_infos = new List<LightmapInfo>();
            public Dictionary<string, LightmapAttribInfo> lm_attribs = new Dictionary<string, LightmapAttribInfo>();

            public MyRenderSettings render_settings = null;

            public SmallMapInfo smap_info = null;
            public CameraInfo camera_info = null;
        }

        /// <summary>
        /// Uses a cached parse when one exists. On a download error it stops with _xml_info still
        /// null and nothing cached; otherwise parsing finishes before the result is stored and
        /// cached, so the cache never holds a half-filled XmlInfo.
        /// </summary>
        IEnumerator LoadXml(string xml_name)
        {
            _xml_info = s_xml_cache.Get(xml_name);
            if (_xml_info != null)
                yield break;

            DownloadItem xml_download = AddDownload(xml_name);
            while (!xml_download.IsDone)
                yield return null;

            if (xml_download.HasError)
                yield break;

            string str = xml_download.Text;
            XmlInfo xml_info = new XmlInfo();
            yield return Task.Call(ParseXml(str, xml_info, _is_fastest));
            _xml_info = xml_info;
            s_xml_cache.Add(xml_name, xml_info);
        }

        /// <summary>
        /// Finds the scene element, takes its name attribute, then hands the same reader to
        /// ReadSceneElement, which reads on to the end of the document, so this loop ends right
        /// after.
        /// </summary>
        static IEnumerator ParseXml(string str, XmlInfo info, bool is_fastest)
        {
            var sr = new System.IO.StringReader(str);
            var reader = XmlReader.Create(sr);
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "scene")
                        {
                            if (reader.MoveToFirstAttribute())
                            {
                                do
                                {
                                    if (reader.Name == "name") info.scene_name = reader.Value;
                                } while (reader.MoveToNextAttribute());
                            }

                            yield return Task.Call(ReadSceneElement(info, reader, is_fastest));
                        }
                    }

                    if (FrameTime.IsFrameTimeout)
                        yield return null;
                }
            }
        }
        /// <summary>
        /// Reads until the reader is exhausted, not just to the end of the scene element, matching
        /// go, lightmap, lm_attrib and rs elements by name wherever they sit; other elements are
        /// passed over.
        /// </summary>
        static IEnumerator ReadSceneElement(XmlInfo xml_info, XmlReader xr, bool is_fastest)
        {
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element)
                {
                    if (xr.Name == "go")
                    {
                        string prefab = null, pos = null, rot = null, scale = null, name = null;
                        string mr_enabled = null, mc_enabled = null;
                        string width = null, height = null;
                        string fov = null, size = null;
                        string group = null;

                        if (xr.MoveToFirstAttribute())
                        {
                            do
                            {
                                if (xr.Name == "prefab") prefab = xr.Value;
                                else if (xr.Name == "pos") pos = xr.Value;
                                else if (xr.Name == "rot") rot = xr.Value;
                                else if (xr.Name == "scale") scale = xr.Value;
                                else if (xr.Name == "name") name = xr.Value;
                                else if (xr.Name == "mr_enabled") mr_enabled = xr.Value;
                                else if (xr.Name == "mc_enabled") mc_enabled = xr.Value;
                                else if (xr.Name == "width") width = xr.Value;
                                else if (xr.Name == "height") height = xr.Value;
                                else if (xr.Name == "fov") fov = xr.Value;
                                else if (xr.Name == "size") size = xr.Value;
                                else if (xr.Name == "group") group = xr.Value;
                            } while (xr.MoveToNextAttribute());
                        }

                        // A go element needs a prefab or a name; others are skipped.
                        if (prefab != null || name != null)
                        {
                            GoInfo info = CreateGo(prefab, pos, rot, scale, name, mr_enabled, mc_enabled, group);
                            xml_info.go_infos.Add(info);

                            // fov or size makes the object a camera; width and height as well make
                            // it the mini-map camera, and a later such element replaces an earlier
                            // one.
                            if (fov != null || size != null)
                            {
                                info.camera_info = CreateCameraInfo(fov, size);

                                if (width != null && height != null)
                                {
                                    SmallMapInfo smap_info = CreateSmallMap(info, width, height);
                                    xml_info.smap_info = smap_info;
                                }
                            }

                            if (prefab != null)
                            {
                                xml_info.prefab_names.Add(prefab);
                            }
                        }
                    }
                    else if (xr.Name == "lightmap")
                    {
                        string index = null, near = null, far = null;

                        if (xr.MoveToFirstAttribute())
                        {
                            do
                            {
                                if (xr.Name == "index") index = xr.Value;
                                else if (xr.Name == "near") near = xr.Value;
                                else if (xr.Name == "far") far = xr.Value;
                            } while (xr.MoveToNextAttribute());
                        }

                        // A lightmap element with neither near nor far is dropped; index must be
                        // present and numeric or int.Parse throws.
                        if (near != null || far != null)
                        {
                            LightmapInfo info = CreateLm(index, near, far);
                            xml_info.lm_infos.Add(info);
                        }
                    }
                    else if (xr.Name == "lm_attrib")
                    {
                        string key = null, index = null, offset = null;

                        if (xr.MoveToFirstAttribute())
                        {
                            do
                            {
                                if (xr.Name == "key") key = xr.Value;
                                else if (xr.Name == "index") index = xr.Value;
                                else if (xr.Name == "offset") offset = xr.Value;
                            } while (xr.MoveToNextAttribute());
                        }

                        // key and index are required: a missing or duplicate key makes
                        // Dictionary.Add throw, and a missing index makes int.Parse throw.
                        LightmapAttribInfo info = CreateLmAttrib(key, index, offset);
                        xml_info.lm_attribs.Add(key, info);
                    }
                    else if (xr.Name == "rs")
                    {
                        // Attributes absent from rs keep C# defaults such as false and zero; a
                        // later rs element replaces an earlier one.
                        MyRenderSettings rs = new MyRenderSettings();

                        if (xr.MoveToFirstAttribute())
                        {
                            do
                            {
                                if (xr.Name == "fog") rs.fog = DataParse.GetBool(xr.Value);
                                else if (xr.Name == "fogMode") rs.fogMode = (FogMode)int.Parse(xr.Value);
                                else if (xr.Name == "fogColor") rs.fogColor = DataParse.GetColor(xr.Value);
                                else if (xr.Name == "fogDensity") rs.fogDensity = float.Parse(xr.Value);
                                else if (xr.Name == "fogStartDistance") rs.fogStartDistance = float.Parse(xr.Value);
                                else if (xr.Name == "fogEndDistance") rs.fogEndDistance = float.Parse(xr.Value);

                                else if (xr.Name == "ambientLight") rs.ambientLight = DataParse.GetColor(xr.Value);
                            } while (xr.MoveToNextAttribute());
                        }

                        xml_info.render_settings = rs;
                    }
                }

                // In fast mode the scene body is parsed without yielding, finishing within the
                // current frame.
                if (!is_fastest && FrameTime.IsFrameTimeout)
                    yield return null;
            }
        }

        /// <summary>
        /// pos defaults to zero and scale to one when absent; the rotation comes from
        /// DataParse.GetQuaternion.
        /// </summary>
        static GoInfo CreateGo(string prefab, string pos, string rot, string scale, string name, string mr_enabled, string mc_enabled, string group)
        {
            GoInfo info = new GoInfo();
            info.prefab = prefab;
            info.pos = DataParse.GetVector3(pos, Vector3.zero);
            info.rot = DataParse.GetQuaternion(rot);
            info.scale = DataParse.GetVector3(scale, Vector3.one);
            info.name = name;
            info.group = group;

            // Any value but "0" enables the component, so "false" counts as enabled.
            if (mr_enabled != null)
                info.mr_enabled = mr_enabled != "0";

            if (mc_enabled != null)
                info.mc_enabled = mc_enabled != "0";

            return info;
        }

        static LightmapInfo CreateLm(string index, string near, string far)
        {
            LightmapInfo info = new LightmapInfo();
            info.index = int.Parse(index);
            info.near = near;
            info.far = far;
            return info;
        }

        static LightmapAttribInfo CreateLmAttrib(string key, string index, string offset)
        {
            LightmapAttribInfo info = new LightmapAttribInfo();
            info.key = key;
            info.index = int.Parse(index);
            info.offset = DataParse.GetVector4(offset);
            return info;
        }

        static SmallMapInfo CreateSmallMap(GoInfo go_info, string width, string height)
        {
            SmallMapInfo info = new SmallMapInfo();
            info.go_info = go_info;
            info.width = int.Parse(width);
            info.height = int.Parse(height);

            return info;
        }

        static CameraInfo CreateCameraInfo(string fov, string size)
        {
            CameraInfo info = new CameraInfo();

            if (fov != null)
            {
                info.fov = float.Parse(fov);
            }

            if (size != null)
            {
                info.size = float.Parse(size);
            }

            return info;
        }

        /// <summary>
        /// Returns the raw mask bytes only after a successful download; null while loading, after
        /// an error, or when the mask was skipped.
        /// </summary>
        public byte[] GetMapMask()
        {
            if (_mask != null
                && _mask.IsDone
                && !_mask.HasError)
            {
                return _mask.Bytes;
            }

            return null;
        }
        /// <summary>
        /// Also true when the download ended with an error.
        /// </summary>
        public bool IsMaskDone
        {
            get
            {
                return _mask != null && _mask.IsDone;
            }
        }

        /// <summary>
        /// Reads through _xml_info, so the XML must be loaded.
        /// </summary>
        SmallMapInfo smap_info
        {
            get
            {
                return _xml_info.smap_info;
            }
        }

        public bool HasSmallMap
        {
            get
            {
                return smap_info != null;
            }
        }

        /// <summary>
        /// Null until loading adds it; the camera stays disabled as AddCamera left it.
        /// </summary>
        public Camera GetSmallMapCamera()
        {
            return _smap_camera;
        }

        /// <summary>
        /// Asserts that the scene has a mini-map, since only then does the texture bundle exist.
        /// </summary>
        public Texture2D GetSmallMapTexture()
        {
            Assert.AssertObj(smap_info, "small_map_info");
            return _smap_tex_bundle.Build() as Texture2D;
        }

        /// <summary>
        /// Finds the mini-map object by its index in go_infos, which matches _go_inst, and takes
        /// the Camera AddCamera gave it. The viewport is the pixel size over the screen size: 256
        /// by 128 on a 1024 by 768 screen gives a bottom-left rect of 0.25 by about 0.167.
        /// </summary>
        void AddSmallMapCamera()
        {
            SmallMapInfo small_map_info = smap_info;
            GoInfo go_info = small_map_info.go_info;

            int index = _xml_info.go_infos.IndexOf(go_info);
            GoInst inst = _go_inst[index];
            GameObject go = inst.go;
            Camera cam = go.GetComponent<Camera>();
            cam.rect = new Rect(0, 0, (float)small_map_info.width / Screen.width, (float)small_map_info.height / Screen.height);

            _smap_camera = cam;
        }

        /// <summary>
        /// Adds a disabled camera with depth 999: a non-zero fov makes it perspective, otherwise it
        /// is orthographic with the given size.
        /// </summary>
        void AddCamera(GameObject go, CameraInfo info)
        {
            Camera cam = go.AddComponent<Camera>();
            cam.enabled = false;
            cam.depth = 999;

            if (info.fov != 0.0f)
            {
                cam.isOrthoGraphic = false;
                cam.fieldOfView = info.fov;
            }
            else
            {
                cam.isOrthoGraphic = true;
                cam.orthographicSize = info.size;
            }
        }
    }
}
