/*
 * Shows GameHud's continue/fail panel when this package strikes anything other than another
 * package or part of a car skin, and only during play.
 */
using UnityEngine;

public class FrailPackage : MonoBehaviour {

    private bool destroyed = false;

    void OnEnable()
    {
        destroyed = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!destroyed)
        {
            ContactPoint contact = collision.contacts[0];
            if (contact.otherCollider.gameObject.GetComponent<FrailPackage>() == null && contact.otherCollider.gameObject.GetComponentInParent<CarSkinElement>() == null)
            {
                if (GameHud.Instance.currentState == GameHud.ParkingState.Game)
                {
                    GameHud.Instance.setContinueFailPanel(3);
                }
                // Set on any qualifying hit, even outside the Game state, so later hits are
                // ignored until OnEnable resets it.
                destroyed = true;
            }
        }
    }
}
