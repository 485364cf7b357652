/*
 * Slows a NavMesh agent as it nears its destination. Each frame, when the agent has a path and is
 * within the outer radius, its speed is scaled down from the base speed captured in Start. Outside
 * that radius, the base speed is restored.
 */
using UnityEngine;

[RequireComponent(typeof(NavMeshAgent))]
[ExecuteInEditMode]
public sealed class cscr_NavMeshAgentProximitySlowdown : MonoBehaviour {
	Transform _transform;
	NavMeshAgent nma_agent;
	float flt_nmaSpeed;

	public float flt_beginTargetProximity = 50f;
	public float flt_endTargetProximity = 20f;

	public float flt_proximitySpeedLoss = .4f;
	
	void Awake() {
		_transform = transform;
		nma_agent = GetComponent<NavMeshAgent>();
	}

	void Start() {
		// Base speed is captured once, after every Awake has run, and Update rewrites the agent's
		// speed from it whenever a path exists.
		flt_nmaSpeed = nma_agent.speed;
	}

	void Update() {
		if (!nma_agent.hasPath) return;

		// The range test compares ToFlat2D positions, while the distance below is measured in full
		// 3D.
		bool atEnd = cscr_Util.WithinRange(_transform.position.ToFlat2D(), nma_agent.destination.ToFlat2D(), flt_beginTargetProximity);

		float distance = Mathf.Max(Vector3.Distance(_transform.position, nma_agent.destination), flt_endTargetProximity);

		// Linear loss between the two radii; with 50, 20 and 0.4, at 35 the speed factor is 1 -
		// 15/30*0.4 = 0.8. Inside 20 the factor stays at its lowest, 0.6.
		float lossModifier = (distance >= flt_endTargetProximity && distance <= flt_beginTargetProximity) ? 1f - (flt_beginTargetProximity - distance) / (flt_beginTargetProximity - flt_endTargetProximity) * flt_proximitySpeedLoss : 1f;
		if (atEnd) {
			nma_agent.speed = flt_nmaSpeed * lossModifier;
		} else {
			nma_agent.speed = flt_nmaSpeed;
		}
	}
}
