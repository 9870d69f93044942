/*
 * Named byte blocks held in memory (the plugin assembly and its symbols before loading).
 */
using System.Collections.Generic;

public class DataFile
{
    readonly Dictionary<string, byte[]> _datas = new Dictionary<string, byte[]>();

    public void AddData(string name, byte[] data)
    {
        _datas[name] = data;
    }

    /// <summary>
    /// Null when nothing was added under the name.
    /// </summary>
    public byte[] GetData2(string name)
    {
        byte[] data;
        return _datas.TryGetValue(name, out data) ? data : null;
    }
}
