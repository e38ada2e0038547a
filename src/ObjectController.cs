/*
 * Drives one object's look: a type picks its sprite and color, selection swaps in a highlighted
 * sprite and shrinks it, and removal hides it and, on the first graphics quality option, plays a
 * colored particle burst. DestroyWithAnimation only sets a flag, and Update polls that flag each
 * frame, destroying the GameObject once its first child particle system has stopped or none
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectController : MonoBehaviour
{
    [SerializeField]
    private Sprite[] sprites;

    [SerializeField]
    private Color[] colors;

    private bool selected;

    public int Mtype;

    private string quality;

    private bool isParticleSystemPlayed;

    // Use this for initialization
    void Start()
    {
        // Defaults to the first quality option, and a stored "graphics_quality" preference
        // overrides it.
        quality = Helpers.GraphicsQuality()[0];
        if (PlayerPrefs.HasKey("graphics_quality"))
        {
            quality = PlayerPrefs.GetString("graphics_quality");
        }
        selected = false;
        isParticleSystemPlayed = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isParticleSystemPlayed)
        {
            // With no particle system, the object is destroyed on the next frame.
            if (GetComponentInChildren<ParticleSystem>() == null || GetComponentsInChildren<ParticleSystem>()[0].isStopped)
            {
                Destroy(gameObject);
                isParticleSystemPlayed = false;
            }
        }
    }

    public void setObjectType(Helpers.ObjectType type)
    {
        selected = false;
        Mtype = (int)type;
        GetComponent<SpriteRenderer>().sprite = sprites[(int)type];
    }

    public bool isSelected()
    {
        return selected;
    }
    public void selectObject()
    {
        if (selected) return;
        selected = true;
        // Selected sprites sit five slots after the normal ones, so type 2 uses sprites[7].
        GetComponent<SpriteRenderer>().sprite = sprites[Mtype+5];
        Vector3 a = transform.localScale;
        a.x = a.x * 0.9f;
        a.y = a.y * 0.9f;
        transform.localScale = a;
    }
    public void DeselectObject()
    {
        if (!selected) return;
        selected = false;
        GetComponent<SpriteRenderer>().sprite = sprites[Mtype];
        Vector3 a = transform.localScale;
        // 1.1111112 is about 1/0.9, which undoes the shrink from selectObject; the selected guards
        // stop repeated calls from compounding the scale.
        a.x = a.x * 1.1111112f;
        a.y = a.y * 1.1111112f;
        transform.localScale = a;
    }
    public void DestroyWithAnimation(bool canAnimate)
    {
        GetComponent<SpriteRenderer>().enabled = false;
        if (!isParticleSystemPlayed && quality == Helpers.GraphicsQuality()[0] && GetComponentInChildren<ParticleSystem>() != null)
        {
            GetComponentsInChildren<ParticleSystem>()[0].startColor = colors[Mtype];
            GetComponentsInChildren<ParticleSystem>()[0].Play();
        }
        // This is set even when no burst played, so Update still destroys the object.
        isParticleSystemPlayed = true;
    }
    public Color getColor()
    {
        return colors[Mtype];
    }

}
