/*
 * Applies one action to every ParticleSystem and legacy ParticleEmitter under a GameObject,
 * inactive children included. The two static lists are shared scratch buffers that every method
 * fills and then clears.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ParticleSystemUtils
{
    /// <summary>
    /// The buffers are cleared after each use, so they do not hold component references between
    /// calls.
    /// </summary>
    static List<ParticleSystem> s_ps_list = new List<ParticleSystem>();
    static List<ParticleEmitter> s_pe_list = new List<ParticleEmitter>();

    public static void EnableEmission(GameObject go, bool enabled)
    {
        // Passing true also reaches inactive children, so disabled effects change too.
        go.GetComponentsInChildren<ParticleSystem>(true, s_ps_list);
        foreach (ParticleSystem ps in s_ps_list)
        {
            ps.enableEmission = enabled;
        }
        s_ps_list.Clear();

        go.GetComponentsInChildren<ParticleEmitter>(true, s_pe_list);
        foreach (ParticleEmitter pe in s_pe_list)
        {
            pe.emit = enabled;
        }
        s_pe_list.Clear();
    }

    /// <summary>
    /// Adds T once per matching component, so a GameObject with both kinds gets two. Calling this
    /// twice adds T again.
    /// </summary>
    public static void AddComponent<T>(GameObject go) where T : MonoBehaviour
    {
        go.GetComponentsInChildren<ParticleSystem>(true, s_ps_list);
        foreach (ParticleSystem ps in s_ps_list)
        {
            ps.gameObject.AddComponent<T>();
        }
        s_ps_list.Clear();

        go.GetComponentsInChildren<ParticleEmitter>(true, s_pe_list);
        foreach (ParticleEmitter pe in s_pe_list)
        {
            pe.gameObject.AddComponent<T>();
        }
        s_pe_list.Clear();
    }

    /// <summary>
    /// Every emitter under go ends up with the mesh from mf.mesh. A MeshFilter is created on
    /// emitters that lack one.
    /// </summary>
    public static void BindMeshParticleEmitter(GameObject go, MeshFilter mf)
    {
        go.GetComponentsInChildren<ParticleEmitter>(true, s_pe_list);
        foreach (ParticleEmitter pe in s_pe_list)
        {
            MeshFilter pe_mf = pe.gameObject.GetComponent<MeshFilter>();
            if (pe_mf == null)
                pe_mf = pe.gameObject.AddComponent<MeshFilter>();
            pe_mf.mesh = mf.mesh;
        }
        s_pe_list.Clear();
    }

    /// <summary>
    /// The first call stores the child systems in a ParticleSystemCache on go, and later calls
    /// return that stored array. Systems added after the first call are therefore not included.
    /// </summary>
    public static ParticleSystem[] GetParticleSystemArray(GameObject go)
    {
        ParticleSystemCache cache = go.GetComponent<ParticleSystemCache>();
        if (cache == null)
        {
            go.GetComponentsInChildren<ParticleSystem>(true, s_ps_list);
			cache = go.AddComponent<ParticleSystemCache>();
            cache.ps_arr = s_ps_list.ToArray();
            s_ps_list.Clear();
        }
        return cache.ps_arr;
    }




}
