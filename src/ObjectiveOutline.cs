using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/** Script for creating a pseudo outline for the immune objective View.
As the objectives are not sprites but instead also images, we needed a seperate
shader to give images an outline. 

"In order to modify an UI source image child (used as an outline), you need to create an 
instance out of it, and just modify it on the instance (to change its material and size)."

=> Found this answer, so instead, we create a UI.Image childen with the same source sprite,
and set its material to a pseudo outline shader, sets its scale and distance and lastly
a minor but important detail is that we need to add the UI.Image children to the parent
parent of the main UI.Image, then adjust the parent again
so that the source sprite still has control over the outline..
**/

[RequireComponent(typeof(Image))]
public class ObjectiveOutline : MonoBehaviour, IPointerClickHandler 
{
    public Material material;
    public Color onColor = new Color(0,1,0,1);
    public Color offColor = new Color(1,0,0,1);
    public float scale = 0.04f;
    public float alphaThreshold = 0.5f;

    public void OnPointerClick (PointerEventData eventData)
    {
        // Clicking while the outline shows onColor switches it to offColor; any other color
        // switches it to onColor.
        SetGreen(material.color == onColor);
    }

    public void SetGreen(bool isGreen)
    {
        if (isGreen)
            material.color = offColor;
        else
            material.color = onColor;
    }

    void Awake()
    {
        Image source = GetComponent<Image>();

        GameObject go = new GameObject();
        Image outline = go.AddComponent<Image>();
        outline.sprite = source.sprite;

        outline.SetNativeSize();
        
        // An instance copy, so recolouring one outline leaves the shared material asset alone.
        material = new Material(material);
        outline.material = material;
        outline.material.SetFloat("_AlphaThreshold", alphaThreshold);

        // Parenting to this object first makes the zero position and added scale relative to it;
        // with 0.04 the copy is 1.04 times as large as this object, whatever its scale.
        go.transform.parent = transform;
        go.transform.localScale = new Vector3(1 + scale, 1 + scale, 1);
        go.transform.localPosition = Vector3.zero;
        // Reparenting keeps the copy's world position and size.
        go.transform.parent = transform.parent;
        
        // As a child, the original is drawn after the copy, on top of the outline.
        transform.parent = go.transform;
    }
}
