/*
 * Each frame, copies the world X position, the Y position, or both from another RectTransform onto
 * this one, and leaves the other axes alone. ExecuteInEditMode makes it run in the editor too. It
 * does nothing while constrainObject is unset.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class UIConstraint : MonoBehaviour
{
    [SerializeField] private RectTransform constrainObject;

    [SerializeField] private bool constrainXPos;

    [SerializeField] private bool constrainYPos;

    private RectTransform myRectTransform;

    void Start()
    {
        // Cached once here; RequireComponent makes sure the component exists.
        myRectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (constrainObject != null)
        {
            var pos = myRectTransform.position;
            if (constrainXPos)
            {
                pos.x = constrainObject.position.x; 
            }

            if (constrainYPos)
            {
                pos.y = constrainObject.position.y;
            }

            myRectTransform.position = pos;
        }
    }
}
