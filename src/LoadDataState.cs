/*
 * Keeps a shared set of names marked loaded: SetLoaded adds a name, IsLoaded checks it, and
 * WaitData polls IsLoaded on each step until the name appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class LoadDataState {
    public const string ShareAssets = "ShareAssets";

    public static bool IsLoaded(string state) {
        lock (_load_data_state) {
            return _load_data_state.Contains(state);
        }
    }
    public static void SetLoaded(string state) {
        Log.LogGameState("SetLoaded, state:{0}", state);
        lock (_load_data_state) {
            // Duplicates are ignored and names are never removed, so a loaded state stays loaded.
            if (!_load_data_state.Contains(state)) {
                _load_data_state.Add(state);
            }
        }
    }
    static HashSet<string> _load_data_state = new HashSet<string>();



    public static IEnumerator WaitData(string state) {
        // If the name is already loaded, this finishes at once without logging.
        if (!IsLoaded(state)) {
            Log.LogGameState("WaitData, state:{0}", state);
            while (!IsLoaded(state)) {
                yield return null;
            }
            Log.LogGameState("WaitData, done, state:{0}", state);
        }
    }

}
