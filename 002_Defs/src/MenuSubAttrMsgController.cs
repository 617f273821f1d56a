/*
 * Shows a title and an explanation on two text meshes, turning both texts and the child sprites
 * cached in Awake white. Setup also activates the panel.
 */
using UnityEngine;

public class MenuSubAttrMsgController : MonoBehaviour
{
    public GameObject titleObj;
    tk2dTextMesh titleLabel;

    public GameObject explainObj;
    tk2dTextMesh explainLabel;

    tk2dBaseSprite[] sprites;

    void Awake()
    {
        titleLabel = titleObj.GetComponent<tk2dTextMesh>();
        explainLabel = explainObj.GetComponent<tk2dTextMesh>();

        // Collected once in Awake, without inactive children, so sprites activated later are not
        // whitened by Setup.
        sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Setup(string title, string explain)
    {
        UnityUtility.Active(this.gameObject);

        titleLabel.text = title;
        titleLabel.color = Color.white;
        // Commit is called after both text and color change, so one rebuild of the mesh picks up
        // both.
        titleLabel.Commit();

        explainLabel.text = explain;
        explainLabel.color = Color.white;
        explainLabel.Commit();

        foreach (var sprite in sprites)
        {
            sprite.color = Color.white;
        }
    }
}
