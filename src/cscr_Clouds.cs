/*
 * Fills the particle emitter with clouds of particles scattered inside a random-sized ellipsoid
 * around a random centre in the cloud field.
 */
using UnityEngine;

public class cscr_Clouds : MonoBehaviour {
	
	public int int_clouds = 10;
	
	public Vector3 vec3_cloudField = new Vector3(100,100,100);
	public int int_particlesPerCloud = 30;
	public Vector3 vec3_cloudDimension = new Vector3(10,10,10);
	public Vector3 vec3_RndCloudDimension = new Vector3(0,0,0);
	
	// Use this for initialization
	void Start () {
		Generate();
	}
	
	[ContextMenu("Generate")]
	void Generate() {
		
		GetComponent<ParticleEmitter>().emit = false;
		GetComponent<ParticleEmitter>().ClearParticles();
		GetComponent<ParticleEmitter>().Emit(int_clouds * int_particlesPerCloud);
		Particle[] particles = GetComponent<ParticleEmitter>().particles;
		
		for (int i = 0; i < int_clouds; i++) {
			// Each axis of the centre lies within plus or minus the field size, and each cloud's
			// size is the base plus a random offset.
			Vector3 cloudPosition = RandomOffset(vec3_cloudField);
			Vector3 cloudDimension =  vec3_cloudDimension + RandomOffset(vec3_RndCloudDimension);
			for (int j = 0; j < int_particlesPerCloud; j++) {
				// Particles are laid out cloud by cloud: with 30 per cloud, cloud 2 particle 5
				// sits at index 65.
				particles[i*int_particlesPerCloud + j].position = cloudPosition + Ellipsoid(cloudDimension);
			}
		}
		GetComponent<ParticleEmitter>().particles = particles;
	}
	
	Vector3 RandomOffset(Vector3 v) {
		Vector3 factors = new Vector3(
			Random.Range(-1f,1f),
			Random.Range(-1f,1f),
			Random.Range(-1f,1f)
		);
		return Vector3.Scale(v,factors);
	}
	
	Vector3 Ellipsoid(Vector3 v) {
		float x,y,z;
		float a = Random.Range(0f,2*Mathf.PI);
		float b = Random.Range(0f,Mathf.PI);
		x = v.x * Mathf.Sin(a) * Mathf.Cos(b);
		y = v.y * Mathf.Sin(a) * Mathf.Sin(b);
		z = v.z * Mathf.Cos(a);
		// Takes a point on the ellipsoid surface from two random angles, then scales it by 0.5 to
		// 1, so particles fill a shell between half and full size.
		return new Vector3(x,y,z) * Random.Range(0.5f,1f);
		
	}
}
