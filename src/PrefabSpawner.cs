using UnityEngine;

//Backup Script to regenerate spawners
public class PrefabSpawner : MonoBehaviour {   
    public GameObject[] prefabs;
    public int quantityOfEach = 20;

    public void Generate() {
        //need to iterate from back to front or it will destroy the wrong PipeIntersections
        for (int i = this.transform.childCount - 1; i >= 0; --i) {
            Object.Destroy(this.transform.GetChild(i).gameObject);
        }

        foreach (GameObject prefab in prefabs) {
            for (int i = 0; i < quantityOfEach; i++) {
                Object.Instantiate(prefab, this.transform, true); 
            }
        }
    }
}   
