/*
 * Grows one planted crop through its stage prefabs. Every crop.GrowTime seconds it replaces the
 * current stage object with the next crop.Prefabs entry as a child, stopping at index 3, where
 * Ready becomes true. The object is kept across scene loads.
 */
using UnityEngine;

public class CropMain : MonoBehaviour
{
    private float growTime;
    private int currentCropPrefab;
    public GameObject cropObject;
    public Crops crop;
    public bool Ready;

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        growTime = 0;
        currentCropPrefab = 0;
        Ready = false;
        
    }

    // Update is called once per frame
    void Update()
    {

        growTime += Time.deltaTime;
        // With GrowTime 5, stage 3 is reached after about 15 seconds; Prefabs needs at least four
        // entries.
        if (growTime >= crop.GrowTime && currentCropPrefab != 3)
        {
            Destroy(cropObject);
            growTime = 0;
            currentCropPrefab += 1;
            cropObject = Instantiate(crop.Prefabs[currentCropPrefab], this.gameObject.transform);
            cropObject.transform.SetParent(this.gameObject.transform);
        }
        if (currentCropPrefab == 3)
        {
            Ready = true;
        }
    }
}
