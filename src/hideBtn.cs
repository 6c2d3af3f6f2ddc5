/*
 * Fades its Image in while Remote.state is 0 (home) and out in every other state. Alpha moves at
 * one unit per second and is clamped to 0..1, so a full fade takes one second.
 */
using UnityEngine;
using UnityEngine.UI;

public class hideBtn : MonoBehaviour
{
    public Remote Remote;
    private Image img;

    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if ((this.Remote.state == 0) && (img.color.a < 1))
        {
            Color newColor = img.color;
            float val = newColor.a + Time.deltaTime;
            if (val > 1) { val = 1; }
            newColor.a = val;
            img.color = newColor;
        }
        else if ((this.Remote.state != 0) && (img.color.a > 0))
        {
            Color newColor = img.color;
            float val = newColor.a - Time.deltaTime;
            if (val < 0) { val = 0; }
            newColor.a = val;
            img.color = newColor;
        }
    }
}
