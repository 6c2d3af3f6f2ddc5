using UnityEngine;
using UnityEngine.UI;

public class animalImage : MonoBehaviour
{

    public Image referenceAlpha;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The Color constructor clamps components to 0..1, so 255 gives full white; only the alpha
        // copied from referenceAlpha varies.
        GetComponent<Image>().color = new Color(255, 255, 255, referenceAlpha.color.a);
    }
}
