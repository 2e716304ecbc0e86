/*
 * A plain data record holding an id, a WaitUntilDone flag and typed parameter slots, with no
 * behavior.
 */
using UnityEngine;

class ProcessElement
{
    public int id;
    public bool WaitUntilDone;
    public int int_param1;
    public float float_param1;
    public string string_param1;
    public string string_param2;
    public bool bool_param1;
    public GameObject object_param1, object_param2;
    public Vector3 vector3_param1, vector3_param2;
    public Quaternion quat_param1;
}
