/*
 * Copies text to the system clipboard and runs a memory stress test that allocates many large
 * textures.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AppUtils {
    public static void SetClipboard(string data)
    {
        // When App.sdk is not supported, Unity's TextEditor is used instead: selecting all of its
        // content and copying it places the text on the clipboard.
        if (App.sdk.IsSupported){
            BaseMM.sdk.copyToClipboard(data);
        }else{
			var te = new TextEditor();
            te.content = new GUIContent(data);
            te.SelectAll();
            te.Copy();
        }
    }

    public static void MakeCrash(byte[] data = null)
    {
        Debug.Log("MakeCrash.start");

        var list = new List<Texture2D>();
        // Each texture is 1024 by 1024 ARGB32, about 4 MB, so 1000 of them request roughly 4 GB.
        for (int i = 0; i < 1000; i++){
            var tmp = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
            tmp.Apply();
            list.Add(tmp);
        }
    }
}
