/*
 * The track's surfaces and the marks the cars leave on them. One in the scene: IRDSCarVisuals finds
 * it to lay skidmarks and emit smoke, grass, powder and the other surfaces' particles, IRDSWheel
 * sorts a wheel's contact material against its physic materials, and IRDSCarDamage takes the
 * "Sparks" emitter among its children. Skidmarks are kept in a ring buffer of sections, each joined
 * to the previous section of the same wheel, and drawn as one mesh on this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class IRDSSkidmarks : MonoBehaviour
{
	#region Surfaces
	/// <summary>
	/// One particle effect of a surface: a legacy emitter or a shuriken system.
	/// </summary>
	[System.Serializable]
	public class IRDSParticleEmitter
	{
		/// <summary>
		/// Whether the legacy emitter is used instead of the shuriken system.
		/// </summary>
		public bool useLegacy;
		/// <summary>
		/// The legacy particle emitter.
		/// </summary>
		public ParticleEmitter emitter;
		/// <summary>
		/// The shuriken particle system.
		/// </summary>
		public ParticleSystem shuriken;
		/// <summary>
		/// The shuriken tire smoke, copied by IRDSCarVisuals onto every wheel.
		/// </summary>
		public ParticleSystem shurikenTire;
	}
	/// <summary>
	/// A surface: its physic material and its particle effects.
	/// </summary>
	[System.Serializable]
	public class IRDSPhysicMaterial
	{
		/// <summary>
		/// The physic material of the surface's colliders.
		/// </summary>
		public PhysicMaterial physicsMaterials;
		/// <summary>
		/// The particle effects of the surface.
		/// </summary>
		public List<IRDSParticleEmitter> newParticlesEmitters = new List<IRDSParticleEmitter>();
	}
	/// <summary>
	/// What a collider without physic material counts as.
	/// </summary>
	[System.Serializable]
	public class IRDSNoPhysicMaterial
	{
		/// <summary>
		/// Leaves skidmarks and smoke, as the track.
		/// </summary>
		public bool useTrackParticles = true;
		/// <summary>
		/// Throws grass, as the grass.
		/// </summary>
		public bool useGrassParticles;
		/// <summary>
		/// Throws powder, as the sand.
		/// </summary>
		public bool useSandParticles;
	}
	/// <summary>
	/// The track surface: skidmarks and smoke.
	/// </summary>
	public IRDSPhysicMaterial trackPhysicMaterial = new IRDSPhysicMaterial();
	/// <summary>
	/// The grass surface.
	/// </summary>
	public IRDSPhysicMaterial grassPhysicMaterial = new IRDSPhysicMaterial();
	/// <summary>
	/// The sand surface.
	/// </summary>
	public IRDSPhysicMaterial sandPhysicMaterial = new IRDSPhysicMaterial();
	/// <summary>
	/// The grass and sand surface.
	/// </summary>
	public IRDSPhysicMaterial grassSandPhysicMaterial = new IRDSPhysicMaterial();
	/// <summary>
	/// The other surfaces, each with its own particles (a wheel's materialIndex indexes it).
	/// </summary>
	public List<IRDSPhysicMaterial> physicsMaterials = new List<IRDSPhysicMaterial>();
	/// <summary>
	/// The surface of colliders without physic material.
	/// </summary>
	public IRDSNoPhysicMaterial defaulNoPhysicMaterial = new IRDSNoPhysicMaterial();
	#endregion
	#region Skidmarks
	/// <summary>
	/// One cross-section of a skidmark: centre, normal, left and right edges, intensity, and
	/// lastIndex, the section it joins to, or -1 when it starts a mark.
	/// </summary>
	class MarkSection
	{
		public Vector3 pos = Vector3.zero;
		public Vector3 normal = Vector3.zero;
		public Vector3 posl = Vector3.zero;
		public Vector3 posr = Vector3.zero;
		public float width = 0f;
		public float intensity = 0f;
		public int lastIndex = -1;
	}
	/// <summary>
	/// The number of sections kept (read when the first is added); the oldest give way to the new ones.
	/// </summary>
	public int maxMarks = 1024;
	/// <summary>
	/// The height of the marks above the ground.
	/// </summary>
	public float groundOffset = 0.02f;
	/// <summary>
	/// The shortest segment; a closer section is not added.
	/// </summary>
	public float minDistance = 0.1f;
	/// <summary>
	/// The sections, section n in slot n % maxMarks.
	/// </summary>
	private MarkSection[] skidmarks;
	/// <summary>
	/// The number of sections ever added.
	/// </summary>
	private int numMarks = 0;
	/// <summary>
	/// Whether sections were added since the mesh was built.
	/// </summary>
	private bool updated = false;
	/// <summary>
	/// The mesh filter the marks are built on.
	/// </summary>
	private MeshFilter meshFilter;
	#endregion
	#region Particles
	/// <summary>
	/// The longest time since a wheel's last emission for the way between to be filled.
	/// </summary>
	const float fillTime = 0.1f;
	/// <summary>
	/// The distance between particles filling the way.
	/// </summary>
	const float fillSpacing = 0.25f;
	/// <summary>
	/// The most particles each emitter gives in one call.
	/// </summary>
	const int maxFill = 8;
	#endregion
	#region Mono overrides
	/// <summary>
	/// Gets or adds the mesh filter and renderer the marks are drawn with.
	/// </summary>
	void Start()
	{
		meshFilter = GetComponent<MeshFilter>();
		if(meshFilter == null) 
		{
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		if(GetComponent<MeshRenderer>() == null) 
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}
	/// <summary>
	/// Rebuilds the mesh when sections were added.
	/// </summary>
	void LateUpdate()
	{
		if(updated && meshFilter != null) 
		{
			updated = false;
			drawMesh();
		}
	}
	#endregion
	#region Public Functions
	/// <summary>
	/// Adds a skidmark section.
	/// </summary>
	/// <returns>The section's index, to pass as lastIndex with the wheel's next section; lastIndex again when pos is too close to it; -1 when nothing was added.</returns>
	/// <param name="pos">The contact point.</param>
	/// <param name="normal">The ground normal.</param>
	/// <param name="intensity">The intensity, the mark's opacity (clamped to 1); none at 0 or less.</param>
	/// <param name="lastIndex">The index of the wheel's previous section, or -1 to start a new mark.</param>
	/// <param name="width">The mark's width.</param>
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex, float width)
	{
		if(intensity <= 0f) 
		{
			return -1;
		}
		if(skidmarks == null) 
		{
			skidmarks = new MarkSection[Mathf.Max(maxMarks, 1)];
		}
		int size = skidmarks.Length;
		normal = normal.normalized;
		pos += normal * groundOffset;
		// The previous section must survive this one's slot.
		MarkSection last = null;
		if(lastIndex >= 0 && lastIndex < numMarks && lastIndex > numMarks - size) 
		{
			last = skidmarks[lastIndex % size];
			if((pos - last.pos).sqrMagnitude < minDistance * minDistance) 
			{
				return lastIndex;
			}
		}
		else
		{
			lastIndex = -1;
		}
		int slot = numMarks % size;
		if(skidmarks[slot] == null) 
		{
			skidmarks[slot] = new MarkSection();
		}
		MarkSection curr = skidmarks[slot];
		curr.pos = pos;
		curr.normal = normal;
		curr.width = width;
		curr.intensity = Mathf.Clamp01(intensity);
		curr.lastIndex = lastIndex;
		curr.posl = pos;
		curr.posr = pos;
		if(last != null) 
		{
			// The edges lie across the way from the previous section, right of it seen from above.
			Vector3 dir = pos - last.pos;
			Vector3 side = Vector3.Cross(normal, dir).normalized * (width * 0.5f);
			curr.posl = pos - side;
			curr.posr = pos + side;
			if(last.lastIndex == -1) 
			{
				// A mark's first section takes its edges from its first segment.
				side = Vector3.Cross(last.normal, dir).normalized * (last.width * 0.5f);
				last.posl = last.pos - side;
				last.posr = last.pos + side;
			}
		}
		// Even a first section changes the mesh when it takes the slot of a drawn one.
		updated = true;
		return numMarks++;
	}
	/// <summary>
	/// Emits tire smoke from the track's particles.
	/// </summary>
	/// <returns>The position emitted at, the wheel's next lastPos.</returns>
	/// <param name="pos">The position.</param>
	/// <param name="normal">The ground normal, the smoke rises along it.</param>
	/// <param name="intensity">The intensity, the smoke's opacity and size; none at 0 or less.</param>
	/// <param name="velocity">The wheel's velocity.</param>
	/// <param name="slipVelo">The wheel's slip speed, how fast the smoke spreads.</param>
	/// <param name="lastPos">The wheel's last emission position.</param>
	/// <param name="lastEmitTime">The wheel's last emission time.</param>
	/// <param name="radius">The wheel's radius.</param>
	/// <param name="fromTire">Whether the smoke billows off the tire (larger, after the wheel's size, rising slower) rather than off the contact patch.</param>
	/// <param name="shuriken">Whether the shuriken systems are used instead of the legacy emitters.</param>
	public Vector3 addSmoke(Vector3 pos, Vector3 normal, float intensity, Vector3 velocity, float slipVelo, Vector3 lastPos, float lastEmitTime, float radius, bool fromTire, bool shuriken)
	{
		Vector3 rise = normal * (fromTire ? 0.5f : 1f);
		float size = fromTire ? Mathf.Max(radius, 0.1f) * 2f : 1f;
		float spread = Mathf.Clamp(Mathf.Abs(slipVelo) * 0.05f, 0.1f, 2f);
		return emitParticles(trackPhysicMaterial.newParticlesEmitters, -1, pos, intensity, velocity * 0.1f + rise, spread, size, lastPos, lastEmitTime, shuriken);
	}
	/// <summary>
	/// Throws grass from the grass's particles.
	/// </summary>
	/// <returns>The position emitted at, the wheel's next lastPos.</returns>
	/// <param name="pos">The position.</param>
	/// <param name="normal">The ground normal.</param>
	/// <param name="intensity">The intensity, the particles' opacity and size; none at 0 or less.</param>
	/// <param name="velocity">The wheel's velocity.</param>
	/// <param name="wheel">The wheel's transform, the grass flies out behind it.</param>
	/// <param name="lastPos">The wheel's last emission position.</param>
	/// <param name="lastEmitTime">The wheel's last emission time.</param>
	/// <param name="shuriken">Whether the shuriken systems are used instead of the legacy emitters.</param>
	public Vector3 addGrass(Vector3 pos, Vector3 normal, float intensity, Vector3 velocity, Transform wheel, Vector3 lastPos, float lastEmitTime, bool shuriken)
	{
		return emitParticles(grassPhysicMaterial.newParticlesEmitters, -1, pos, intensity, throwVelocity(normal, velocity, wheel), 0.5f, 1f, lastPos, lastEmitTime, shuriken);
	}
	/// <summary>
	/// Throws powder from the sand's particles.
	/// </summary>
	/// <returns>The position emitted at, the wheel's next lastPos.</returns>
	/// <param name="pos">The position.</param>
	/// <param name="normal">The ground normal.</param>
	/// <param name="intensity">The intensity, the particles' opacity and size; none at 0 or less.</param>
	/// <param name="velocity">The wheel's velocity.</param>
	/// <param name="wheel">The wheel's transform, the powder flies out behind it.</param>
	/// <param name="lastPos">The wheel's last emission position.</param>
	/// <param name="lastEmitTime">The wheel's last emission time.</param>
	/// <param name="shuriken">Whether the shuriken systems are used instead of the legacy emitters.</param>
	public Vector3 addPowder(Vector3 pos, Vector3 normal, float intensity, Vector3 velocity, Transform wheel, Vector3 lastPos, float lastEmitTime, bool shuriken)
	{
		return emitParticles(sandPhysicMaterial.newParticlesEmitters, -1, pos, intensity, throwVelocity(normal, velocity, wheel), 0.5f, 1f, lastPos, lastEmitTime, shuriken);
	}
	/// <summary>
	/// Emits one particle effect of one of the other surfaces.
	/// </summary>
	/// <returns>The position emitted at, the wheel's next lastPos.</returns>
	/// <param name="pos">The position.</param>
	/// <param name="normal">The ground normal.</param>
	/// <param name="intensity">The intensity, the particles' opacity and size; none at 0 or less.</param>
	/// <param name="velocity">The wheel's velocity.</param>
	/// <param name="wheel">The wheel, the particles fly out behind it.</param>
	/// <param name="lastPos">The wheel's last emission position.</param>
	/// <param name="lastEmitTime">The wheel's last emission time.</param>
	/// <param name="materialIndex">The surface's index in physicsMaterials.</param>
	/// <param name="emitterIndex">The effect's index in the surface's newParticlesEmitters.</param>
	/// <param name="shuriken">Whether the shuriken system is used instead of the legacy emitter.</param>
	public Vector3 addParticle(Vector3 pos, Vector3 normal, float intensity, Vector3 velocity, IRDSWheel wheel, Vector3 lastPos, float lastEmitTime, int materialIndex, int emitterIndex, bool shuriken)
	{
		return emitParticles(physicsMaterials[materialIndex].newParticlesEmitters, emitterIndex, pos, intensity, throwVelocity(normal, velocity, wheel.transform), 0.5f, 1f, lastPos, lastEmitTime, shuriken);
	}
	#endregion
	#region Functions
	/// <summary>
	/// Rebuilds the mesh: one quad for each section still joined to a kept section, from the
	/// previous section's edges to its own, so the quads of a mark share their edges.
	/// </summary>
	void drawMesh()
	{
		Mesh m = meshFilter.mesh;
		m.Clear();
		int size = skidmarks.Length;
		int first = Mathf.Max(numMarks - size, 0);
		int quads = 0;
		for(int i = first; i < numMarks; i++) 
		{
			if(skidmarks[i % size].lastIndex >= first) 
			{
				quads++;
			}
		}
		Vector3[] vertices = new Vector3[quads * 4];
		Vector3[] normals = new Vector3[quads * 4];
		Color[] colors = new Color[quads * 4];
		Vector2[] uvs = new Vector2[quads * 4];
		int[] triangles = new int[quads * 6];
		quads = 0;
		for(int i = first; i < numMarks; i++) 
		{
			MarkSection curr = skidmarks[i % size];
			if(curr.lastIndex < first) 
			{
				continue;
			}
			MarkSection last = skidmarks[curr.lastIndex % size];
			int v = quads * 4;
			vertices[v + 0] = transform.InverseTransformPoint(last.posl);
			vertices[v + 1] = transform.InverseTransformPoint(last.posr);
			vertices[v + 2] = transform.InverseTransformPoint(curr.posl);
			vertices[v + 3] = transform.InverseTransformPoint(curr.posr);
			normals[v + 0] = transform.InverseTransformDirection(last.normal);
			normals[v + 1] = normals[v + 0];
			normals[v + 2] = transform.InverseTransformDirection(curr.normal);
			normals[v + 3] = normals[v + 2];
			colors[v + 0] = new Color(0f, 0f, 0f, last.intensity);
			colors[v + 1] = colors[v + 0];
			colors[v + 2] = new Color(0f, 0f, 0f, curr.intensity);
			colors[v + 3] = colors[v + 2];
			uvs[v + 0] = new Vector2(0f, 0f);
			uvs[v + 1] = new Vector2(1f, 0f);
			uvs[v + 2] = new Vector2(0f, 1f);
			uvs[v + 3] = new Vector2(1f, 1f);
			// Clockwise seen from the normal's side: 0,2,1 and 2,3,1.
			int t = quads * 6;
			triangles[t + 0] = v + 0;
			triangles[t + 1] = v + 2;
			triangles[t + 2] = v + 1;
			triangles[t + 3] = v + 2;
			triangles[t + 4] = v + 3;
			triangles[t + 5] = v + 1;
			quads++;
		}
		m.vertices = vertices;
		m.normals = normals;
		m.colors = colors;
		m.uv = uvs;
		m.triangles = triangles;
	}
	/// <summary>
	/// The velocity of particles a wheel throws: part of its own, up from the ground and back
	/// from the way it rolls.
	/// </summary>
	Vector3 throwVelocity(Vector3 normal, Vector3 velocity, Transform wheel)
	{
		Vector3 back = -wheel.forward * Mathf.Sign(Vector3.Dot(velocity, wheel.forward));
		return velocity * 0.3f + normal + back;
	}
	/// <summary>
	/// Emits particles at pos through the given effects (all, or only the one at index only). When the
	/// wheel emitted a moment ago, the way from its last position is filled too, so that a fast wheel
	/// leaves no gaps. Each particle takes the effect's size (scaled by size and intensity) and
	/// lifetime, the velocity plus a random spread, and the intensity as its opacity.
	/// </summary>
	/// <returns>pos.</returns>
	Vector3 emitParticles(List<IRDSParticleEmitter> emitters, int only, Vector3 pos, float intensity, Vector3 velocity, float spread, float size, Vector3 lastPos, float lastEmitTime, bool shuriken)
	{
		if(intensity <= 0f) 
		{
			return pos;
		}
		intensity = Mathf.Clamp01(intensity);
		int steps = 1;
		if(lastEmitTime >= 0f && Time.time - lastEmitTime <= fillTime && lastPos != Vector3.zero) 
		{
			steps = Mathf.Clamp(Mathf.FloorToInt(Vector3.Distance(lastPos, pos) / fillSpacing), 1, maxFill);
		}
		else
		{
			lastPos = pos;
		}
		Color color = new Color(1f, 1f, 1f, intensity);
		size *= 0.5f + intensity * 0.5f;
		for(int e = 0; e < emitters.Count; e++) 
		{
			if((only >= 0 && e != only) || emitters[e] == null) 
			{
				continue;
			}
			ParticleSystem system = emitters[e].shuriken;
			ParticleEmitter emitter = emitters[e].emitter;
			if(shuriken ? system == null : emitter == null) 
			{
				continue;
			}
			for(int s = 1; s <= steps; s++) 
			{
				Vector3 p = Vector3.Lerp(lastPos, pos, (float)s / steps);
				Vector3 v = velocity + Random.insideUnitSphere * spread;
				if(shuriken) 
				{
					system.Emit(p, v, system.startSize * size, system.startLifetime, color);
				}
				else
				{
					emitter.Emit(p, v, emitter.maxSize * size, emitter.maxEnergy, color);
				}
			}
		}
		return pos;
	}
	#endregion
}
