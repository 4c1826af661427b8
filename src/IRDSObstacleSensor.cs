/*
 * Whenever a collider tagged obstacle or flag enters the trigger, its car AI component is appended
 * to the root car's opponents.
 */
using UnityEngine;
using System.Collections;

public class IRDSObstacleSensor : MonoBehaviour
{
    private IRDSCarControllerAI carAI;
    public Collider obstacleSensor;

    void Awake()
    {
        // Looked up on the hierarchy root, so the sensor can sit on a child object.
        carAI = transform.root.GetComponent<IRDSCarControllerAI>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("obstacle") || other.CompareTag("flag"))
        {
            IRDSCarControllerAI instance = other.transform.GetComponent<IRDSCarControllerAI>();
            carAI.OpponentsVar.Add(instance);
        }
    }

    public IEnumerator Test()
    {
        yield return null;
    }
}
