using UnityEngine;

public class ChatHeader : MonoBehaviour {
    // Use this for initialization
    void Start () {
    }
    // Update is called once per frame
    void Update () {
        
    }
}
