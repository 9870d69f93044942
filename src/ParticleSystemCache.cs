/*
 * Holds the particle systems found under a GameObject the first time they were asked for, so
 * ParticleSystemUtils.GetParticleSystemArray gathers them only once per object.
 */
using UnityEngine;

public class ParticleSystemCache : MonoBehaviour
{
    public ParticleSystem[] ps_arr;
}
