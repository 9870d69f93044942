/*
 * Lists the UI logics still alive after a full collection, by class, to find screens that are
 * kept after they should be gone.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class LeakManager
{
    public static string Dump()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        var counts = new SortedDictionary<string, int>();
        foreach (var logic in mygui2.UILogic.GetAllLogics())
        {
            var name = logic.GetType().Name;
            int n;
            counts.TryGetValue(name, out n);
            counts[name] = n + 1;
        }
        var sb = new StringBuilder();
        sb.Append("LeakManager, live logics:");
        foreach (var kv in counts) sb.AppendFormat("\n  {0}:{1}", kv.Key, kv.Value);
        return sb.ToString();
    }
}
