/*
 * Keeps a scene object registered with the chunk that contains its position. Init hides its
 * renderers and looks up its first chunk. While MovingObj is set, Update moves the registration
 * whenever the object crosses into another chunk. When the object is destroyed, it removes itself
 * from the last chunk it registered with.
 */
using UnityEngine;

public class AllGOcs : MonoBehaviour {
    public bool MovingObj;
    public int MyGlobalNum, MyIndividNum;
    [HideInInspector]
    public int MyChunk, MyPlayer = -2;

    public int MyHP = 100;

    private int OldMyChunk = -1, MyChunkGOsNum = -1;
    public MeshRenderer[] MyRenderers;
    MeshRenderer Rend;
    public bool IDestroy;

    /// <summary>
    /// Called by ObjectsControl.SetNewObj after MyIndividNum has been assigned.
    /// </summary>
    public void Init() {
        SetVisible(false);
        CalculateMyChunk();
        ChunksController.SetVisibleRadiusChunks(GlobalVars.MyChunkNum, true);
    }
    /// <summary>
    /// A static object gets its chunk only in Init. Its first Update turns this component off, so
    /// Update stops running.
    /// </summary>
    void Update() {
        if (MovingObj) {
            CalculateMyChunk();
        } else {
            enabled = false;
        }
    }

    public void SetVisible(bool Visible) {
        try {
            for (int i = 0; i < MyRenderers.Length; i++) {
                MyRenderers[i].enabled = Visible;
            }
        } catch {
            Debug.LogError("Don't set renderer in object: ");
        }
    }
    /// <summary>
    /// OldMyChunk starts at -1, so the first call treats the object as having moved. MyChunkGOsNum
    /// keeps the slot returned by SetNewObj, which is needed to remove the object from that chunk
    /// later.
    /// </summary>
    void CalculateMyChunk() {
        MyChunk = ChunksController.GetMyChunk(transform.position);
        if (OldMyChunk != MyChunk) {
            Chunk c = ChunksController.GetChunk(OldMyChunk);
            if (c != null) {
                c.RemoveObj(MyChunkGOsNum);
            }
            c = ChunksController.GetChunk(MyChunk);
            if ( c != null) {
                MyChunkGOsNum = c.SetNewObj(this);
            }
            OldMyChunk = MyChunk;
        }
    }

    public void Damage(int DamageV) {
        MyHP -= DamageV;
    }

    /// <summary>
    /// Errors during removal are only logged, so destruction still completes.
    /// </summary>
    public void OnDestroy() {
        IDestroy = true;
        try {
            Chunk a = ChunksController.GetChunk(OldMyChunk);
            if (a != null) {
                a.RemoveObj(MyChunkGOsNum);
            }
        } catch {
            Debug.Log("End Scene?");
        }
    }
}
