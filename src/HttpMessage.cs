using System.Collections.Generic;
using UnityEngine;


public class PlatData : MonoBehaviour
{
    public string status;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

/// <summary>
/// data maps keys to PlatData, whose only field is status. RequestServer reads the same shape.
/// </summary>
public class ServerData:MonoBehaviour
{
    public string gameid;
    public string gamename;
    public string platid;
    public string platname;
    public string status;
    public Dictionary<string, PlatData> data;
    public string Versionnumber;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {


    }
}
