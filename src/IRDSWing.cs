/*
 * Applies aerodynamic lift and drag each physics step to the nearest Rigidbody up the parent
 * chain, with the drag coefficient derived once at start from lift coefficient and angle.
 */
using UnityEngine;

public class IRDSWing : MonoBehaviour{
	Rigidbody body;
	
	public float liftCoefficient;
	public float dragCoefficient;
	public float area = 1.0f;
	public float angle = 1.0f;
	public float airDensity = 1.23f;
	
	public float GetLiftCoefficient()
	{
		return liftCoefficient;
	}
	
	public void SetLiftCoefficient(float Value)
	{
		liftCoefficient = Value;
	}

	void Start(){
		Transform tmpTran;
		tmpTran = transform;
		// Walks up the hierarchy until a Transform carrying a Rigidbody is found; if none exists,
		// body stays null and FixedUpdate does nothing.
		while(tmpTran!=null && tmpTran.GetComponent<Rigidbody>()==null)
		{
			tmpTran = tmpTran.parent;
		}
		if(tmpTran!=null)
		{
			body = tmpTran.GetComponent<Rigidbody>();
		}
		
		dragCoefficient = Mathf.Abs(
			(liftCoefficient * liftCoefficient * angle* angle)
			/ Mathf.PI
		);
		
	}
	
	void FixedUpdate(){
		if(Time.timeScale != 0 && body!=null){
			// Squared speed, so both forces grow with velocity squared: doubling speed quadruples
			// them.
			float flowSpeed = body.velocity.sqrMagnitude;
			
			float dragForce = 0.5f * area * airDensity * dragCoefficient * flowSpeed;
			
			float liftForce = angle * 0.5f * area * airDensity
			* liftCoefficient * flowSpeed;
	
			if(!body.isKinematic){
			     body.AddForceAtPosition(liftForce * transform.up,transform.position);
			}
			if(!body.isKinematic){
				body.AddForce(dragForce * -body.velocity.normalized);
			}
		}
	}
}
