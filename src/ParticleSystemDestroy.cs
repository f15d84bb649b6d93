/*
 * Destroys its GameObject once the ParticleSystem on it has no live particles; without a
 * ParticleSystem, the object stays.
 */
using UnityEngine;


public class ParticleSystemDestroy : MonoBehaviour
{
    private ParticleSystem m_particleSystem;

    private void Start()
    {
        m_particleSystem = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (!m_particleSystem) return;

        if (!m_particleSystem.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
