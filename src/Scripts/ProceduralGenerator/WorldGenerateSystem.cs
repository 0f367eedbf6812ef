/*
 * Builds the world from a shared seed: the server stores Rand.Seed in GlobalVars.WorldSeed and
 * clients copy it back before generating. Terrain is generated first, because object heights are
 * sampled from it. Then SOValues[i] copies of each SO prefab are placed under per-prefab groups
 * and registered with ObjectsControl, and finally every chunk is hidden. SO and SOValues must be
 * set, with SOValues at least as long as SO; Reset clears both.
 */
using UnityEngine;

public static class WorldGenerateSystem {
    public static GameObject[] SO;
    public static int[] SOValues;

    public static void Generate() {
        if (Net.IServer) {
            GlobalVars.WorldSeed = Rand.Seed;
        }
        if (Net.IClient) {
            Rand.Seed = GlobalVars.WorldSeed;
        }
        ChunksController.GenerateTerrain();

        GameObject Root = new GameObject("AllSO");

        for (int i = 0; i < SO.Length; i++) {
            GameObject Group = new GameObject(SO[i].name);
            Group.transform.parent = Root.transform;
            for (int j = 0; j < SOValues[i]; j++) {
                // Each copy gets a random position on the terrain and a random yaw between 0 and
                // 360.
                GameObject go = (GameObject)GameObject.Instantiate(SO[i], GetSOPos(0), Quaternion.Euler(0, Rand.Range(0, 360), 0));
                ObjectsControl.SetNewObj(go.GetComponent<AllGOcs>());
                go.transform.parent = Group.transform;
            }
        }
        for (int i = 0; i < ChunksController.AllChunks.Count; i++) {
            ChunksController.AllChunks[i].SetVisible(false);
        }
    }
    static Vector3 GetSOPos(float Height) {
        float x = Rand.Range(0, ChunksController.WidthChunk * ChunksController.N), z = Rand.Range(0, ChunksController.HeightChunk * ChunksController.N);
        // Height is 0 at the only call, so objects sit at the sampled terrain height.
        return new Vector3(x, ChunksController.GetHeight(x, z) + Height / 2, z);
    }

    public static void Reset() {
        SO = null;
        SOValues = null;
    }
}
