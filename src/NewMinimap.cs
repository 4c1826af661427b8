/*
 * Drives a minimap centred on the player car from GameHud, with a blip for the player and each
 * opponent. InitMinimap must run first: it shows the current level's map image, spawns the blips
 * and sets isInit, which LateUpdate needs before moving anything. World positions become offsets
 * from the player, turned with the player's heading unless rotation is locked, scaled by zoomLvl
 * and optionally clamped to this rectangle. Blips are destroyed by DestroyAll, or on disable once
 * GameHud is in its End state.
 */
using UnityEngine;

public class NewMinimap : CustomUnitySingleton<NewMinimap> {
    private bool isActive = true;
    public Transform[] mapBlips;
    public Transform mainBlip;
    public Transform opponentBlip;
    private Transform player;
    public Transform[] opponent;
    public Transform[] oppBlip;
    private Transform playerBlip;

    public bool LockRotation;
    public bool LockScale;
    public bool KeepInBounds = true;

    public float Minscale = 1;

    /// <summary>
    /// Axes that project world x and z onto the map; they stay right and up until LateUpdate
    /// rebuilds them from the player.
    /// </summary>
    private Vector2 xRotation = Vector2.right, yRotation = Vector2.up;

    public float zoomLvl = 10;

    public bool isInit = false;

    // Update is called once per frame
	void LateUpdate () {
        if (isInit)
        {
            if (CustomUnitySingleton<GameHud>.Instance.player != null)
            {
                // Refreshed before any conversion, because TransformPosition and TransformRotation
                // return zero while player is null.
                player = CustomUnitySingleton<GameHud>.Instance.player.transform;
                Vector2 pos = TransformPosition(player.position);
                if (KeepInBounds)
                {
                    pos = MoveInside(pos);
                }
                if (!LockScale)
                {
                    playerBlip.GetComponent<Blip>().MyRectTransform.localScale = new Vector3(zoomLvl, zoomLvl, 1);
                }
                if (!LockRotation)
                {
                    playerBlip.GetComponent<Blip>().MyRectTransform.localEulerAngles = TransformRotation(player.eulerAngles);
                    // Rebuilt from the player's right and forward so the car always heads up the
                    // map: facing world +x, a point 1 ahead maps to (0, 1) before zoom.
                    xRotation = new Vector2(player.right.x, -player.right.z);
                    yRotation = new Vector2(-player.forward.x, player.forward.z);
                }
                playerBlip.GetComponent<Blip>().MyRectTransform.localPosition = pos;
            }
            else
            {
                print("Player not initialised");
            }

            

            Vector2[] oppPos = new Vector2[CustomUnitySingleton<GameHud>.Instance.opponents.Length];
            // Only the first entry is checked; if it is null, no opponent blip moves.
            if (CustomUnitySingleton<GameHud>.Instance.opponents[0] != null) //If I have opponents
            {
                for (int i = 0; i < CustomUnitySingleton<GameHud>.Instance.opponents.Length; i++)
                {
                    oppPos[i] = TransformPosition(CustomUnitySingleton<GameHud>.Instance.opponents[i].transform.position);
                    if (KeepInBounds)
                    {
                        oppPos[i] = MoveInside(oppPos[i]);
                    }
                    if (!LockScale)
                    {
                        oppBlip[i].GetComponent<Blip>().MyRectTransform.localScale = new Vector3(zoomLvl, zoomLvl, 1);
                    }
                    if (!LockRotation)
                    {
                        oppBlip[i].GetComponent<Blip>().MyRectTransform.localEulerAngles = TransformRotation(CustomUnitySingleton<GameHud>.Instance.opponents[i].transform.eulerAngles);
                    }
                    oppBlip[i].GetComponent<RectTransform>().localPosition = oppPos[i];
                }
            }
        }
	}

    /// <summary>
    /// Offsets from the player, projects onto the two axes and scales by zoomLvl: player at
    /// (10,0,10), target at (12,0,10), default axes and zoom 10 give (20, 0).
    /// </summary>
    public Vector2 TransformPosition(Vector3 position)
    {
        if (player != null)
        {
            //We subtract the player position so that we're always looking at the map from the player's position . . .

            Vector3 delta = position - player.position;

            //Project the delta onto our rotation vectors, and re-combine them into a new Vector2
            Vector2 newDelta = delta.x * xRotation;
            newDelta += delta.z * yRotation;

            //Scale our position by the map zoom:
            newDelta *= zoomLvl; 

            return newDelta;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Negates the world yaw when rotation is locked; otherwise returns it relative to the player's
    /// yaw, so the player's own blip gets 0.
    /// </summary>
    public Vector3 TransformRotation(Vector3 rotation)
    {
        if (player != null)
        {
            if (LockRotation)
            {
                return new Vector3(0, 0, -rotation.y);
            }
            else
            {
                return new Vector3(0, 0, player.eulerAngles.y - rotation.y);
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Clamps each component into this rect, so an off-map target sits on the nearest edge or
    /// corner.
    /// </summary>
    public Vector2 MoveInside(Vector2 point)
    {
        Rect b = GetComponent<RectTransform>().rect;

        point = Vector2.Max(point, b.min);
        point = Vector2.Min(point, b.max);
        return point;
    }

    public void OnDisable()
    {
        // Blips and isInit survive a disable during play; only a disable in the End state tears
        // them down.
        if (CustomUnitySingleton<GameHud>.Instance.currentState == GameHud.ParkingState.End)
            isInit = false;
        for (int i = 0; i < oppBlip.Length; i++)
        {
            if (oppBlip[i] != null && CustomUnitySingleton<GameHud>.Instance.currentState == GameHud.ParkingState.End)
            {
                Destroy(oppBlip[i].gameObject);
            }
        }
        if (playerBlip != null && CustomUnitySingleton<GameHud>.Instance.currentState == GameHud.ParkingState.End)
        {
            Destroy(playerBlip.gameObject);
        }
    }

    public void InitMinimap()
    {
        for(int i = 0; i < mapBlips.Length; i++)
        {
            mapBlips[i].gameObject.SetActive(false);
        }
        // currentLevel indexes mapBlips directly, so it must lie within the array.
        mapBlips[DataManager.Instance.currentLevel].gameObject.SetActive(true);
        // With no opponents nothing is spawned, not even the player blip, and isInit stays false.
        if (CustomUnitySingleton<GameHud>.Instance.opponents.Length > 0)
        {
            oppBlip = new Transform[CustomUnitySingleton<GameHud>.Instance.opponents.Length];
            for (int i = 0; i < oppBlip.Length; i++)
            {
                oppBlip[i] = Instantiate(opponentBlip) as Transform;
                oppBlip[i].transform.SetParent(gameObject.transform, false);
                // LateUpdate moves blips through this reference, so it is set here.
                oppBlip[i].GetComponent<Blip>().MyRectTransform = oppBlip[i].GetComponent<RectTransform>();
                oppBlip[i].GetComponent<Blip>().target = CustomUnitySingleton<GameHud>.Instance.opponents[i].transform;
            }
            playerBlip = Instantiate(mainBlip) as Transform;
            playerBlip.transform.SetParent(gameObject.transform, false);
            playerBlip.GetComponent<Blip>().MyRectTransform = playerBlip.GetComponent<RectTransform>();
            isInit = true;
        }
        
    }

    public void DestroyAll()
    {
        isInit = false;
        for (int i = 0; i < oppBlip.Length; i++)
        {
            if (oppBlip[i] != null)
            {
                Destroy(oppBlip[i].gameObject);
            }
        }
        if (playerBlip != null)
        {
            Destroy(playerBlip.gameObject);
        }
    }
}
