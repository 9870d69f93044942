/*
 * Builds an animated character from a config path such as "king_off/m1/high". CollectAllItems
 * turns the config into a mesh download and a texture download and records an optional fourth
 * reflect token. OnBuild instantiates the mesh prefab and attaches an AnimatBehaviour that links
 * the copy back to this bundle. The static helpers use that link to reach the bundle from a
 * GameObject or renderer. GetMaterial builds materials on demand from the downloaded texture and
 * caches one per quality in each bundle, while the shaders are looked up once and shared by all
 * bundles.
 */
using UnityEngine;
using resource;
using Object = UnityEngine.Object;

namespace resource
{
    /// <summary>
    /// Added to every built model so that the static helpers can find its skinned renderer and
    /// owning bundle.
    /// </summary>
    public class AnimatBehaviour : MonoBehaviour
    {
        public string res_name;                // 资源名
        public SkinnedMeshRenderer smr;
        public AnimatBundle bundle;
    }

    /// <summary>
    /// Animat资源入口
    /// </summary>
    public class AnimatBundle : resource.BaseBundle
    {
        public AnimatBundle(string config, bool is_fastest)
            : base(config, is_fastest, true)
        {

        }

        private Material _mat_low = null;
        private Material _mat_hi = null;
        private Material _mat_alpha = null;
        private Material _mat_reflect = null;

        /// <summary>
        /// Set in CollectAllItems from the fourth config token; when set, every material request
        /// returns the reflective material.
        /// </summary>
        string _reflect_id = null;

        private DownloadItem mesh_item;
        private DownloadItem tex_item;

        protected override bool CollectAllItems()
        {
            string mesh_name;
            string tex_name;
            // Must run before GetMaterial and MeshName, which rely on _reflect_id, mesh_item and
            // tex_item set here.
            GetMeshAndTexName(_config, out mesh_name, out tex_name, out _reflect_id);

            mesh_item = AddDownload(mesh_name);
            tex_item = AddDownload(tex_name);

            return true;
        }


        protected override Object OnBuild()
        {
            Object mesh_prefab = mesh_item.MainObj;
            if (mesh_prefab != null)
            {
                mesh_prefab = Object.Instantiate(mesh_prefab);

                GameObject go = mesh_prefab as GameObject;
                // The copy, not the shared prefab, is set up and given the behaviour.
                InitGO(go, true);

                AnimatBehaviour bhv = go.AddComponent<AnimatBehaviour>();
                bhv.res_name = _config;
                bhv.bundle = this;
                // Only the first SkinnedMeshRenderer found is recorded; SetMaterial and
                // ChangeToAlpha act on that renderer alone.
                bhv.smr = go.GetComponentInChildren<SkinnedMeshRenderer>();

                // 限制动态换脸
                FaceConfig fc = go.GetComponent<FaceConfig>();
                if (fc != null)
                {
                    fc.target.sharedMaterial.shader = ShaderManager.Find(fc.sdr_name, true);
                }
            }
            // Logs and returns null when the mesh item has no main object.
            if (mesh_prefab == null)
            {
                Log.LogError("no mainobj, config:{0}", _config);
            }
            return mesh_prefab;
        }

        public static string GetSkeletonName(string config)
        {
            // conifg:"king_off/m1/high"
            int first_line_index = config.IndexOf('/');
            return config.Substring(0, first_line_index);
        }

        public string MeshName
        {
            get
            {
                return mesh_item.BaseName;
            }
        }

        /// <summary>
        /// Returns null for objects that were not built by an AnimatBundle.
        /// </summary>
        public static AnimatBundle GetBundle(GameObject go)
        {
            AnimatBehaviour bhv = go.GetComponent<AnimatBehaviour>();
            if (bhv != null)
            {
                return bhv.bundle;
            }
            else
            {
                return null;
            }
        }

        private static void GetMeshAndTexName(string config, out string mesh_name, out string tex_name, out string reflect_id)
        {
            // The config needs at least three slash-separated parts: name, shader type and texture
            // type.
            string[] toks = config.Split('/');
            var heroName = toks[0];
            var sdrtype = toks[1];
            var textype = toks[2];

            // For "king_off/m1/high" this gives "king_off_m1.mesh" and "king_off_m1_high.tex".
            mesh_name = string.Format("{0}_{1}.mesh", heroName, sdrtype);
            tex_name = string.Format("{0}_{1}_{2}.tex", heroName, sdrtype, textype);
            reflect_id = toks.Length >= 4 ? toks[3] : null;

            if (sdrtype.EndsWith("m2") || sdrtype.EndsWith("m1"))
            {
                // 兼容 fairy_m2 和 fairy_m1_1 两种命名方式
                sdrtype = sdrtype.Replace("m2", null).Replace("m1", null);
                if (!FileManager.HasFileInfo(tex_name))
                {
                    tex_name = string.Format("{0}_{1}_{2}.tex", heroName, sdrtype, textype);
                }
            }
        }

    	public static bool IsMeshNameExist(string config)
    	{
    		string[] toks = config.Split('/');
    		var heroName = toks[0];
            var sdrtype = toks[1];
    		var textype = toks[2];
    		
    		// Same mesh name rule as GetMeshAndTexName.
    		string mesh_name = string.Format("{0}_{1}.mesh", heroName, sdrtype);
    		return FileManager.HasFileInfo(mesh_name);
    	}

        public static void SetMaterial(GameObject go, MaterialQuality quality)
        {
            AnimatBehaviour bhv = go.GetComponent<AnimatBehaviour>();
            // Does nothing when the object has no behaviour or the behaviour has no renderer.
            if (bhv != null && bhv.smr != null)
            {
                bhv.smr.sharedMaterial = bhv.bundle.GetMaterial(quality);
            }
        }

        public static bool ChangeToAlpha(Renderer r)
        {
            AnimatBehaviour bhv = r.gameObject.GetComponentInParentEx<AnimatBehaviour>();

            // Only the bundle's recorded renderer is switched; any other renderer logs an error
            // and returns false.
            if (bhv != null && bhv.smr == r)
            {
                Material mat = bhv.bundle.GetMaterial(MaterialQuality.Alpha);
                // Returns true only when the material actually changed, and false when the
                // renderer already uses the alpha material.
                if (mat != r.sharedMaterial)
                {
                    r.sharedMaterial = mat;
                    return true;
                }
            }
            else
            {
                Log.LogError("ChangeToAlpha, cant find bhv! bhv:{0}, bhv.smr:{1}, r:{2}", bhv, bhv == null ? null : bhv.smr, r);
            }
            return false;
        }

        private static Shader _sdr_hi = null;
        private static Shader _sdr_low = null;
        private static Shader _sdr_alpha = null;
        private static Shader _sdr_reflect = null;
        /// <summary>
        /// Static, so the shader lookups run once for all bundles.
        /// </summary>
        private static bool _has_init_sdr = false;

        private Material GetMaterial(MaterialQuality type)
        {
            if (!_has_init_sdr)
            {
                _has_init_sdr = true;
                _sdr_low = ShaderManager.Find("Transparent/ZTest (Double Side)", true);
                _sdr_hi = ShaderManager.Find("Transparent/Cutout/Diffuse (Double Side)", true);
                _sdr_alpha = ShaderManager.Find("Transparent/ZTest (Double Side)", false);
                _sdr_reflect = ShaderManager.Find("obvelor/role_base2", false);
            }

            // The texture is read on every call but is used only when a material is first created.
            Texture2D tex = tex_item.MainObj as Texture2D;

            if (_reflect_id != null)
            {
                if (_mat_reflect == null)
                {
                    _mat_reflect = CreateMaterial("Animat-reflect", _sdr_reflect, tex);
                }
                return _mat_reflect;
            }

            // Any other quality value returns null.
            if (type == MaterialQuality.Low)
            {
                if (_mat_low == null)
                {
                    _mat_low = CreateMaterial("Animat-low", _sdr_low, tex);
                }
                return _mat_low;
            }
            else if (type == MaterialQuality.High)
            {
                if (_mat_hi == null)
                {
                    _mat_hi = CreateMaterial("Animat-hi", _sdr_hi, tex);
                }
                return _mat_hi;
            }
            else if (type == MaterialQuality.Alpha)
            {
                if (_mat_alpha == null)
                {
                    _mat_alpha = CreateMaterial("Animat-alpha", _sdr_alpha, tex);
                }
                return _mat_alpha;
            }
            return null;
        }

        private Material CreateMaterial(string prefix, Shader sdr, Texture tex)
        {
            // The name joins prefix and config, for example "Animat-low" with "king_off/m1/high"
            // gives "Animat-lowking_off/m1/high".
            Material mat = new Material(sdr);
            mat.hideFlags = HideFlags.None;
            mat.name = prefix + _config;

            mat.mainTexture = tex;
            if (_reflect_id != null)
            {
                // The shared reflect texture "reflect_" plus the id is bound to the shader's
                // "_hl_tex" slot.
                string reflect_tex_name = "reflect_" + _reflect_id;
                var reflect_tex = BundleManager.GetShareTexture(reflect_tex_name);
                mat.SetTexture("_hl_tex", reflect_tex);
            }

            return mat;
        }



    }
}
