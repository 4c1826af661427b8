/*
 * Dents a car's visible meshes, collider meshes and child transforms on hard collisions, and eases
 * them back toward their starting shape while repair is set. Start snapshots original vertices,
 * local positions and local Euler angles into arrays whose indexes match the mesh filter, collider
 * and transform arrays, and every later method relies on that matching order. OnCollisionEnter
 * averages contact points and a velocity-based force and hands them to OnMeshForce and
 * OnTransformForce. OnCollisionStay drives scrape sparks and scratch volume. Update runs the
 * repair methods until none reports change left, then clears repair and totalDamage.
 */
using UnityEngine;

public class IRDSCarDamage : MonoBehaviour
{
 /// <summary>
 /// Holds one vertex snapshot; for a collider with no shared mesh, position stays null.
 /// </summary>
 private class Vertices{
  public Vector3[] position;

 }
 public bool repair;
 public float minForce;
 /// <summary>
 /// Caps how far a vertex or transform may drift from its original; vertices skip the cap when this
 /// is zero or negative, transforms do not.
 /// </summary>
 public float maxMoveDelta = 1;
 public float maxNoiseDeform = 0.05f;
 /// <summary>
 /// Lower clamp for forceDot in OnCollisionEnter, so contacts whose normal runs along the car's up
 /// axis still add this fraction of force.
 /// </summary>
 public float YforceDamp = 0.1f;
 /// <summary>
 /// Radius, in the target's local space, inside which vertices and transforms move; the push falls
 /// off linearly from full at the contact to zero at the edge.
 /// </summary>
 public float demolutionRange = 0.5f;
 public float maxRotationDelta = 0.1f;
 /// <summary>
 /// Used both as the per-frame interpolation fraction during repair and as the distance below which
 /// a part snaps back exactly.
 /// </summary>
 public float repairDelta = 0.05f;
 private bool crashSound = true;
 /// <summary>
 /// Divisors that turn scrape sqrMag into legacy emitter size and energy before clamping.
 /// </summary>
 public float maxParticleSizeFactor = 5000;
 public float maxParticleEnergyFactor = 5000;
 public float maxMaxEnergy = 0.75f;
 public float maxMaxSize = 0.1f;
 public float sparksTime = 0.1f;
 public float sparksShurikenSpeedFactor = 5000;
 public int minSparkShurikenParticles = 10;
 public int maxSparkShurikenParticles = 100;
 public Transform optionalMeshList;
 public MeshCollider[] optionalColliderList;
 public Transform[] optionalTransformList;
 private MeshFilter[] meshfilters;
 private MeshCollider[] meshColliders;
 private Transform[] transforms;
 /// <summary>
 /// Snapshot arrays are index-aligned with meshfilters, meshColliders and transforms.
 /// </summary>
 private Vertices[] originalMeshFilters;
 private Vertices[] originalColliders;
 private Vector3[] originalTransformsPosition;
 private Vector3[] originalTransformsRotation;
 private Transform myTransform;
 /// <summary>
 /// Half of each dimension bounds transform local positions in OnTransformForce; a dimension left
 /// at zero pins that axis to 0.
 /// </summary>
 public float carWidth;
 public float carDepth;
 public float carHeight;
 private IRDSSoundController sound;

 private bool once;
 private float actionTime;
 private float nextActionT;
 public ParticleEmitter sparksEmitter;
 /// <summary>
 /// Together with sparksTime, throttles spark bursts to at most one per sparksTime seconds.
 /// </summary>
 public float lastSparksTime;
 public bool disableDamage;
 /// <summary>
 /// Sum of sqrMag over every damaging hit; reset to 0 when repair finishes.
 /// </summary>
 public float totalDamage;
 public ParticleSystem sparksShuriken;
 /// <summary>
 /// A collision is skipped when the first contact's collider on either side is on one of these
 /// layers.
 /// </summary>
 public LayerMask ignoreLayer;
 public bool GetRepair()
 {
     return repair;
 }
 public void SetRepair(bool Value)
 {
     repair = Value;
 }
 public float GetMaxMoveDelta()
 {
     return maxMoveDelta;
 }
 public void SetMaxMoveDelta(float Value)
 {
     maxMoveDelta = Value;
 }
 public float GetMaxNoiseDeform()
 {
     return maxNoiseDeform;
 }
 public void SetMaxNoiseDeform(float Value)
 {
     maxNoiseDeform = Value;
 }
 public float GetYForceDamp()
 {
     return YforceDamp;
 }
 public void SetYForceDamp(float Value)
 {
     YforceDamp = Value;
 }
 public float GetDemolutionRange()
 {
     return demolutionRange;
 }
 public void SetDemolutionRange(float Value)
 {
     demolutionRange = Value;
 }
 public float GetMaxRotationDelta()
 {
     return maxRotationDelta;
 }
 public void SetMaxRotationDelta(float Value)
 {
     maxRotationDelta = Value;
 }
 public float GetMinForce()
 {
     return minForce;
 }
 public void SetMinForce(float Value)
 {
     minForce = Value;
 }
 public float GetRepairDelta()
 {
     return repairDelta;
 }
 public void SetRepairDelta(float Value)
 {
     repairDelta = Value;
 }
 public Transform GetOptionalMeshList()
 {
     return optionalMeshList;
 }
 public void SetOptionalMeshList(Transform Value)
 {
     optionalMeshList = Value;
 }
 public MeshCollider[] GetOptionalColliderList()
 {
     return optionalColliderList;
 }
 public void SetOptionalColliderList(MeshCollider[] Value)
 {
     optionalColliderList = Value;
 }
 public Transform[] GetOptionalTransformList()
 {
     return optionalTransformList;
 }
 public void SetOptionalTransformList(Transform[] Value)
 {
     optionalTransformList = Value;
 }



 void Start ()
 {
  // The last emitter under the skidmarks object whose name contains "Sparks" wins; its animator's
  // autodestruct is turned off so the legacy emitter survives after its particles die.
  IRDSSkidmarks skid = FindObjectOfType(typeof(IRDSSkidmarks)) as IRDSSkidmarks;
  if(skid != null){
   ParticleEmitter[] emitters = skid.GetComponentsInChildren<ParticleEmitter>();
   foreach (ParticleEmitter emitter in emitters){
    if (emitter.name.Contains("Sparks")){
     sparksEmitter = emitter;

     ParticleAnimator animator = sparksEmitter.GetComponent<ParticleAnimator>();
     if(animator != null){
      if (animator.autodestruct){
       animator.autodestruct = false;
      }
     }
    }
   }
  }
  myTransform = transform;
  // The sound controller comes from the root object and may be null; every use checks it.
  sound = myTransform.root.GetComponent<IRDSSoundController>();

  /*Set meshes */
  if (optionalMeshList != null){
   meshfilters = optionalMeshList.GetComponentsInChildren<MeshFilter>();
  }else{
   meshfilters = GetComponentsInChildren<MeshFilter>();
  }
  originalMeshFilters = new Vertices[meshfilters.Length];
  for (int i=0;i<meshfilters.Length;i++)
  {
   originalMeshFilters[i] = new Vertices();
   // Reading .mesh gives this renderer its own mesh instance, so deformation does not change the
   // shared asset.
   originalMeshFilters[i].position = meshfilters[i].mesh.vertices;
  }
  /*Set meshcolliders */
  if (optionalColliderList != null && optionalColliderList.Length != 0 && optionalColliderList[0] != null){
   meshColliders = optionalColliderList;
  }else{
   meshColliders = GetComponentsInChildren<MeshCollider>();
  }
  if (meshColliders != null){
   originalColliders = new Vertices[meshColliders.Length];
   for (int i=0;i<meshColliders.Length;i++)
   {
    originalColliders[i] = new Vertices();
    if (meshColliders[i] != null && meshColliders[i].sharedMesh != null){
     originalColliders[i].position = meshColliders[i].sharedMesh.vertices;
     // Vertices are captured first, then the collider gets its own mesh copy so edits leave the
     // shared asset untouched.
     meshColliders[i].sharedMesh = Instantiate(meshColliders[i].sharedMesh);
    }
   }
  }
  /*Set transforms */
  if (optionalTransformList != null && optionalTransformList.Length != 0 && optionalTransformList[0] != null){
   transforms = optionalTransformList;
  }else{
   transforms = GetComponentsInChildren<Transform>();
  }
  originalTransformsPosition = new Vector3[transforms.Length];
  originalTransformsRotation = new Vector3[transforms.Length];
  for (int i=0;i<transforms.Length;i++)
  {
   // Null entries leave zero vectors in the snapshot arrays; later loops skip them.
   if (transforms[i]){
    originalTransformsPosition[i] = transforms[i].localPosition;
    originalTransformsRotation[i] = transforms[i].localEulerAngles;
   }
  }
 }

 void Update ()
 {
  actionTime += Time.deltaTime;
  if(Time.timeScale != 0){
   if(sound != null){
    // Scratch volume decays by 0.1 each frame while OnCollisionStay adds 0.11 per scraping
    // contact, so it only stays up while scraping continues.
    sound.scratchVolume -= 0.1f;
   }

   if (repair) {
    bool repairedAny = false;
    bool repairedAnyC = false;
    bool repairedThis = false;
    for (int i=0;i<meshfilters.Length;i++)
    {
     bool repaired = onMeshRepair(meshfilters[i].mesh,meshfilters[i].transform,originalMeshFilters[i].position);
     if (repaired) {
      repairedAny = true;
     }
    }
    for (int i=0;i<meshColliders.Length;i++)
    {
     if (meshColliders[i] == null || meshColliders[i].sharedMesh == null){
      continue;
     }
     // A fresh mesh is built, repaired and assigned, and the old one destroyed; assigning a new
     // sharedMesh is what makes the collider pick up the changed shape.
     Mesh mesh = new Mesh();
     mesh.vertices = meshColliders[i].sharedMesh.vertices;
     mesh.triangles = meshColliders[i].sharedMesh.triangles;
     bool repaired = onMeshRepair(mesh,meshColliders[i].transform,originalColliders[i].position);
     if (repaired) {
      repairedAnyC = true;
     }
     Destroy(meshColliders[i].sharedMesh);
     meshColliders[i].sharedMesh = mesh;
    }
    for (int i=0;i<transforms.Length;i++)
    {
     if (transforms[i] == null){
      continue;
     }
     bool repaired = onTransformRepair(transforms[i],originalTransformsPosition[i],originalTransformsRotation[i]);
     if (repaired) {
      repairedThis = true;
     }
    }
    // Repair ends only when all three groups report nothing left to restore.
    if (!repairedAny && !repairedAnyC && !repairedThis) {
     repair = false;
     totalDamage = 0;
    }
   }
  }
 }

 void OnCollisionStay(Collision collision){
  if(Time.timeScale != 0 && collision.contacts.Length > 0){
   // Shift binds tighter than &, so this tests the layer bit against the mask.
   if((1 << collision.contacts[0].otherCollider.gameObject.layer & ignoreLayer.value) > 0)
   {
    return;
   }
   if((1 << collision.contacts[0].thisCollider.gameObject.layer & ignoreLayer.value) > 0)
   {
    return;
   }
   // colVel is summed across qualifying contacts, so each test uses the running total.
   Vector3 colVel = Vector3.zero;
   for(int i = 0; i < collision.contacts.Length; i++){
    Collider col = collision.contacts[i].otherCollider;
    Collider thisCol =  collision.contacts[i].thisCollider;
    // Wheel colliders on either side, and capsule colliders on this side, never make sparks.
    if(col.GetType() != typeof(WheelCollider) && thisCol.GetType() != typeof(WheelCollider) && thisCol.GetType() != typeof(CapsuleCollider))
    {
     if(thisCol.attachedRigidbody != null){
      colVel += thisCol.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
     }
     if(collision.contacts[i].otherCollider != null && collision.contacts[i].otherCollider.attachedRigidbody != null){
      colVel -= collision.contacts[i].otherCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
     }
     // dot is 1 minus the absolute cosine between relative velocity and normal: 1 when sliding
     // along the surface, 0 head-on. Above 0.5 means more than 60 degrees from the normal; sqrMag
     // above 3 means speed above about 1.73.
     float dot = 1-Mathf.Abs(Vector3.Dot(colVel.normalized,collision.contacts[i].normal));
     float sqrMag = colVel.sqrMagnitude;
     if(Mathf.Abs(dot) > 0.5f && sqrMag > 3){
      if(sound != null){
       sound.scratchVolume += 0.11f;
      }
      if (Time.time - lastSparksTime > sparksTime){
       if (sparksEmitter != null || sparksShuriken != null){
        // Sparks are aimed opposite the relative velocity.
        Quaternion sparkDirEfect = Quaternion.FromToRotation(Vector3.forward,-colVel.normalized);
        Vector3 sparkPos = collision.contacts[i].point;
        // The legacy emitter is used only when no Shuriken system is assigned.
        if (sparksEmitter != null && sparksShuriken == null){
         sparksEmitter.transform.position = sparkPos;
         sparksEmitter.transform.rotation = sparkDirEfect;
         // Example: sqrMag 100 over factor 5000 gives size 0.02, inside the 0.001 to maxMaxSize
         // range.
         sparksEmitter.maxSize = Mathf.Clamp (sqrMag/maxParticleSizeFactor,0.001f, maxMaxSize);
         sparksEmitter.maxEnergy  = Mathf.Clamp (sqrMag/maxParticleEnergyFactor, 0.001f, maxMaxEnergy);
         // Random spread on x and y grows as the contact normal turns away from the car's right
         // and up axes; z spread grows with speed, capped at 10.
         sparksEmitter.rndVelocity = new Vector3 ((1-Mathf.Abs(Vector3.Dot(myTransform.right,collision.contacts[i].normal)))*3,(1-Mathf.Abs(Vector3.Dot(myTransform.up,collision.contacts[i].normal)))*5,Mathf.Clamp(sqrMag/1000,0.001f,10));
         sparksEmitter.Emit();
         lastSparksTime = Time.time;
        }else if (sparksShuriken != null){
         sparksShuriken.transform.position = sparkPos;
         sparksShuriken.transform.rotation = sparkDirEfect;


         sparksShuriken.enableEmission = true;
         sparksShuriken.Play(true);


         lastSparksTime = Time.time;
        }
       }
      }
     }
    }
   }
  }
 }

 public void OnCollisionEnter(Collision collision){
  if(Time.timeScale != 0 && collision.contacts.Length > 0){

   if((1 << collision.contacts[0].otherCollider.gameObject.layer & ignoreLayer.value) > 0)
   {
    return;
   }
   if((1 << collision.contacts[0].thisCollider.gameObject.layer & ignoreLayer.value) > 0)
   {
    return;
   }

   Vector3 colVel = Vector3.zero;
   Vector3 colForce = Vector3.zero;
   Vector3 pointColl = Vector3.zero;
   int contacts = 0;
   for(int i = 0; i < collision.contacts.Length; i++){
    Collider col = collision.contacts[i].otherCollider;
    Collider thisCol =  collision.contacts[i].thisCollider;
    // relForce is the collision-wide relative velocity, the same for every contact.
    Vector3 relForce = collision.relativeVelocity;
    if(col.GetType() != typeof(WheelCollider) && thisCol.GetType() != typeof(WheelCollider))
    {
     if(thisCol.attachedRigidbody){
      colVel += thisCol.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
     }
     if(collision.contacts[i].otherCollider != null && collision.contacts[i].otherCollider.attachedRigidbody != null){
      colVel -= collision.contacts[i].otherCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
     }
     float dot = Vector3.Dot(colVel.normalized,collision.contacts[i].normal);
     // Example: a floor contact with normal equal to up gives 0, clamped up to YforceDamp (0.1 by
     // default); a side wall gives 1.
     float forceDot = Mathf.Clamp(1-Mathf.Abs(Vector3.Dot (myTransform != null ? myTransform.up : transform.up,collision.contacts[i].normal)), YforceDamp, 1);
     colForce += relForce * forceDot  * 0.2f;
     pointColl += collision.contacts[i].point;
     contacts++;
     // When relative velocity points into the surface (dot under 0.1), the contact counts twice
     // and its point velocity adds extra force.
     if (dot < 0.1f){
      colForce += colVel * forceDot  * 0.01f;
      pointColl += collision.contacts[i].point;
      contacts++;
     }
    }
   }

   // With no qualifying contacts this divides by zero and yields NaN, so both sqrMag comparisons
   // below are false and nothing happens.
   colForce /= contacts;
   pointColl /= contacts;
   float sqrMag = colForce.sqrMagnitude;
   // Squared compare: with minForce 2, sqrMag must exceed 4.
   if(!disableDamage && sqrMag > minForce*minForce){
    totalDamage += sqrMag;
    if(meshfilters != null){
     for (int i=0;i<meshfilters.Length;i++)
     {
      if (meshfilters[i] != null){
       OnMeshForce(meshfilters[i].mesh,meshfilters[i].transform,pointColl,colForce,originalMeshFilters[i].position);
      }
     }
    }
    if(meshColliders != null){
     for (int i=0;i<meshColliders.Length;i++)
     {
      if (meshColliders[i] != null && meshColliders[i].sharedMesh != null){
       Mesh mesh = new Mesh();
       mesh.vertices = meshColliders[i].sharedMesh.vertices;
       mesh.triangles = meshColliders[i].sharedMesh.triangles;
       OnMeshForce(mesh,meshColliders[i].transform,pointColl,colForce,originalColliders[i].position);
       Destroy(meshColliders[i].sharedMesh);
       meshColliders[i].sharedMesh = mesh;
      }
     }
    }
    if(transforms != null){
     for (int i=0;i<transforms.Length;i++)
     {
      if (transforms[i] != null){
       OnTransformForce(transforms[i],collision.contacts,colForce,originalTransformsPosition[i],originalTransformsRotation[i]);
      }
     }
    }
   }
   // The crash sound depends only on sqrMag, not on disableDamage or minForce.
   if(sqrMag > 1){
    CrashSound(collision);
   }
  }
 }

 /// <summary>
 /// Volume example: relative speed 10 gives 0.8, a head-on hit keeps it at 0.8 (0.3 plus 1, clamped
 /// to 1), and the final remap into 0.5 to 1 yields 0.9.
 /// </summary>
 private void CrashSound(Collision collInfo)
 {
  if(enabled){
   if (collInfo.contacts.Length > 0){
    float volumeFactor = Mathf.Clamp01(collInfo.relativeVelocity.magnitude*0.08f);
    volumeFactor *= Mathf.Clamp01(0.3f+Mathf.Abs(Vector3.Dot(collInfo.relativeVelocity.normalized,collInfo.contacts[0].normal)));
    volumeFactor = volumeFactor * 0.5f + 0.5f;
    if(sound != null && sound.enabled){
     sound.Crash(volumeFactor);
    }
   }
  }
 }

 /// <summary>
 /// The world contact point and force are moved into the mesh's local space, and one random noise
 /// vector is shared by every vertex in this call. orgMesh must have at least as many entries as
 /// the mesh has vertices. Example: range 0.5 and a vertex 0.2 away receives 0.6 of the force.
 /// </summary>
 public void OnMeshForce(Mesh mesh, Transform thisTransform ,Vector3 originPos, Vector3 force, Vector3[] orgMesh){
  Vector3[] verts = mesh.vertices;
  Matrix4x4     worldMat = thisTransform.worldToLocalMatrix;
  Vector3 fixedOriginPos = worldMat.MultiplyPoint3x4(originPos);
  Vector3 fixedForce = worldMat.MultiplyVector(force);
  Vector3 noise = Random.onUnitSphere * maxNoiseDeform;
  for (int j = 0; j < verts.Length; j++) {
   float sqrDist = (fixedOriginPos - verts[j]).sqrMagnitude;

   if (sqrDist < demolutionRange * demolutionRange){
    verts[j] += fixedForce*(demolutionRange - Mathf.Sqrt(sqrDist))/demolutionRange + noise;
    Vector3 moveDelta = verts[j]-orgMesh[j];
    if(maxMoveDelta > 0 && moveDelta.sqrMagnitude > maxMoveDelta*maxMoveDelta){
     // A vertex past the cap is placed on a sphere of radius maxMoveDelta around its original,
     // plus noise.
     verts[j] = orgMesh[j] + moveDelta.normalized * maxMoveDelta + noise;
    }
   }
  }

  mesh.vertices = verts;
  // Only bounds are recalculated; normals keep their previous values.
  mesh.RecalculateBounds();
 }

 /// <summary>
 /// Returns the heavier of the two rigidbody masses, whichever exists, or 1 when neither body has
 /// one.
 /// </summary>
 private float UsedMass(Collision collision){
  if(collision.rigidbody){
   if(transform.GetComponent<Rigidbody>()){
    if(collision.rigidbody.mass > transform.GetComponent<Rigidbody>().mass){
     return collision.rigidbody.mass;
    }else{
     return transform.GetComponent<Rigidbody>().mass;
    }
   }else{
    return collision.rigidbody.mass;
   }
  }else{
   if(transform.GetComponent<Rigidbody>()){
    return transform.GetComponent<Rigidbody>().mass;
   }else{
    return 1;
   }
  }
 }
 /// <summary>
 /// For each non-wheel contact within demolutionRange of the transform's origin, position and Euler
 /// angles (degrees) both take the same falloff-scaled local force, so effects add up across
 /// contacts. Position is clamped into the car box, then capped at maxMoveDelta from its original;
 /// angles are capped at maxRotationDelta.
 /// </summary>
 public void OnTransformForce(Transform thisTransform, ContactPoint[] contacts, Vector3 force, Vector3 orgTransformPosition, Vector3 orgTransformAngle){
  bool moved = false;
  if(!moved){
   Vector3 localForce = thisTransform.InverseTransformDirection(force);
   for (int j = 0; j < contacts.Length; j++) {
    if(contacts[j].thisCollider.GetType() == typeof(WheelCollider)){
     continue;
    }
    Vector3 localOrigin = thisTransform.InverseTransformPoint(contacts[j].point);
    if (localOrigin.magnitude < demolutionRange){
     moved = true;
     thisTransform.localPosition +=  localForce*(demolutionRange - localOrigin.magnitude)/demolutionRange;
     float fixLocalX = Mathf.Clamp (thisTransform.localPosition.x,-carWidth/2,carWidth/2);
     float fixLocalY = Mathf.Clamp (thisTransform.localPosition.y,-carHeight/2,carHeight/2);
     float fixLocalZ = Mathf.Clamp (thisTransform.localPosition.z,-carDepth/2,carDepth/2);
     thisTransform.localPosition = new Vector3(fixLocalX,fixLocalY,fixLocalZ);
     Vector3 moveDelta = thisTransform.localPosition-orgTransformPosition;
     if(moveDelta.magnitude > maxMoveDelta){
      thisTransform.localPosition = orgTransformPosition + moveDelta.normalized * maxMoveDelta;
     }
     Vector3 fixLocalAngle = thisTransform.localEulerAngles;
     fixLocalAngle += localForce*(demolutionRange - localOrigin.magnitude)/demolutionRange;
     thisTransform.localEulerAngles = fixLocalAngle;
     Vector3 angleDelta = fixLocalAngle-orgTransformAngle;
     if(angleDelta.magnitude > maxRotationDelta){
      thisTransform.localEulerAngles = orgTransformAngle + angleDelta.normalized * maxRotationDelta;
     }
    }
   }
  }
 }

 /// <summary>
 /// Vector3.Slerp treats both points as vectors from the mesh origin, turning and rescaling each
 /// vertex a repairDelta fraction toward its original. Vertices then within repairDelta snap
 /// exactly; the method returns true while any vertex is still farther away.
 /// </summary>
 public bool  onMeshRepair(Mesh mesh, Transform thisTransform , Vector3[] orgMesh){
  bool repaired = false;
  Vector3[] verts = mesh.vertices;
  for (int j = 0; j < verts.Length; j++) {
   verts[j] = Vector3.Slerp(verts[j],orgMesh[j],repairDelta);
   if ((verts[j] - orgMesh[j]).magnitude > repairDelta){
    repaired = true;
   }else{
    verts[j] = orgMesh[j];
   }
  }
  mesh.vertices = verts;
  mesh.RecalculateBounds();
  return repaired;
 }

 public bool onTransformRepair(Transform thisTransform , Vector3 orgTransformPosition, Vector3 orgTransformAngle){
  bool repaired = false;

  Vector3 fixlocalEulerAngles = thisTransform.localEulerAngles;
  // Euler angles come back in 0 to 360; example: current 350 against original 10 differs by 340,
  // so it becomes -10 and interpolates the short way toward 10.
  if(fixlocalEulerAngles.x - orgTransformAngle.x > 180){
   fixlocalEulerAngles.x += -360;
  }
  if(fixlocalEulerAngles.y - orgTransformAngle.y > 180){
   fixlocalEulerAngles.y += -360;
  }
  if(fixlocalEulerAngles.z - orgTransformAngle.z > 180){
   fixlocalEulerAngles.z += -360;
  }
  thisTransform.localPosition = Vector3.Slerp(thisTransform.localPosition,orgTransformPosition,repairDelta);
  fixlocalEulerAngles = Vector3.Slerp(fixlocalEulerAngles,orgTransformAngle,repairDelta);
  thisTransform.localEulerAngles = fixlocalEulerAngles;

  Vector3 moveDelta = thisTransform.localPosition-orgTransformPosition;
  Vector3 angleDelta = fixlocalEulerAngles-orgTransformAngle;
  // Both position and angle must be within repairDelta before the transform snaps to its original
  // and reports done.
  if(moveDelta.magnitude > repairDelta || angleDelta.magnitude > repairDelta){
   repaired = true;
  }else{
   thisTransform.localPosition = orgTransformPosition;
   thisTransform.localEulerAngles = orgTransformAngle;
  }
  return repaired;
 }
}
