/*
 * Layout of a sprite atlas, read from the atlas bundle's "info" asset. Binary, little-endian:
 * int32 texture count, int32 sprite count, then per sprite: name (length-prefixed UTF-8 string),
 * int32 texture index, float x, y, width, height of its rect in the texture, float left, bottom,
 * right, top border.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class AtlasInfo
{
    public class SpriteInfo
    {
        public int tex_idx;
        public Rect rect;
        public Vector4 border;
    }

    public int NumTex;
    readonly Dictionary<string, SpriteInfo> _sprites = new Dictionary<string, SpriteInfo>();

    public void Read(BinaryReader br)
    {
        NumTex = br.ReadInt32();
        int n = br.ReadInt32();
        _sprites.Clear();
        for (int i = 0; i < n; i++)
        {
            string name = br.ReadString();
            var info = new SpriteInfo { tex_idx = br.ReadInt32() };
            info.rect = new Rect(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            info.border = new Vector4(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            _sprites[name] = info;
        }
    }

    public SpriteInfo Get(string name)
    {
        SpriteInfo info;
        return _sprites.TryGetValue(name, out info) ? info : null;
    }

    public string[] GetAllNames()
    {
        var names = new List<string>(_sprites.Keys);
        names.Sort(System.StringComparer.Ordinal);
        return names.ToArray();
    }

    public string Dump()
    {
        var sb = new StringBuilder();
        sb.AppendFormat("AtlasInfo, tex:{0}, sprites:{1}\n", NumTex, _sprites.Count);
        foreach (var p in _sprites)
            sb.AppendFormat("  {0}, tex:{1}, rect:{2}, border:{3}\n", p.Key, p.Value.tex_idx, p.Value.rect, p.Value.border);
        return sb.ToString();
    }
}
