/*
 * Exposes read-only references for a car skin; Awake finds the centre of mass as a direct child
 * named CoM, leaving it null when no such child exists.
 */
using UnityEngine;

public class CarSkinElement : MonoBehaviour{
    [SerializeField]
    private GameObject _brakeLights;

    public GameObject brakeLights
    {
        get { return _brakeLights; }
    }

    [SerializeField]
    private GameObject _reverseLights;

    public GameObject reverseLights
    {
        get { return _reverseLights; }
    }

    private Transform _centerOfMass;

    public Transform centerOfMass
    {
        get { return _centerOfMass; }
    }

    // Use this for initialization
    void Awake()
    {
        _centerOfMass = transform.Find("CoM");
    }
}
