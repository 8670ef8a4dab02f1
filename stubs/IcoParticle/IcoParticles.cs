// Particle runtime stand-in: the particle components of the IcoParticle prefabs; nothing is emitted or drawn.
using UnityEngine;

public class IcoParticleSystem : MonoBehaviour
{
}

public class IcoParticles : MonoBehaviour
{
	// The particle definition text.
	public TextAsset source;
}
