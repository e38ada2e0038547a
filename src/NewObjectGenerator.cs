using UnityEngine;

/// <summary>
/// Hands out tiles: NextObject gives the prefab a random kind (the caller clones it), and the
/// other methods hand on to a tile's ObjectController.
/// </summary>
public class NewObjectGenerator : MonoBehaviour
{
    public GameObject objectPrefab;

    public GameObject NextObject()
    {
        int kinds = System.Enum.GetValues(typeof(Helpers.ObjectType)).Length;
        objectPrefab.GetComponent<ObjectController>().setObjectType((Helpers.ObjectType)Random.Range(0, kinds));
        return objectPrefab;
    }

    public int getTypeOf(GameObject obj)
    {
        return obj.GetComponent<ObjectController>().Mtype;
    }

    public Color getColorOf(GameObject obj)
    {
        return obj.GetComponent<ObjectController>().getColor();
    }

    public void select(GameObject obj)
    {
        obj.GetComponent<ObjectController>().selectObject();
    }

    public void Deselect(GameObject obj)
    {
        obj.GetComponent<ObjectController>().DeselectObject();
    }

    public bool isSelected(GameObject obj)
    {
        return obj.GetComponent<ObjectController>().isSelected();
    }

    public void DestroySweet(GameObject obj)
    {
        obj.GetComponent<ObjectController>().DestroyWithAnimation(true);
    }
}
