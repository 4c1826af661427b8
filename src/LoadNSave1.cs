using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class LoadNSave1 : MonoBehaviour {
    public Hashtable events;
}

public class SaveLoad1
{
    public static string currentFilePath = "SaveData.cjc";
};
