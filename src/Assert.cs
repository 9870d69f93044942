/*
 * Checks that log an error when a condition the code relies on does not hold; they do not throw.
 */
public static class Assert
{
    public static void AssertTrue(bool cond, string msg)
    {
        if (!cond) Log.LogError("AssertTrue failed! {0}", msg);
    }

    public static void AssertObj(object obj, string name)
    {
        var uo = obj as UnityEngine.Object;
        if (obj == null || (uo is object && uo == null)) Log.LogError("AssertObj failed! {0} is null", name);
    }
}
