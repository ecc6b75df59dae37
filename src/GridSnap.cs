using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal grid inside a ScrollRect to the nearest cell once a fling slows down, and
/// enlarges the centred cell.
/// </summary>
public class GridSnap : MonoBehaviour {
	GridLayoutGroup grid;
	RectTransform rect;
	ScrollRect scrollRect;
	Vector2 targetPos;
	bool done;
	float t;

	void Start () {
		grid = GetComponent<GridLayoutGroup>();
		rect = GetComponent<RectTransform>();
		scrollRect = GetComponentInParent<ScrollRect>();
		rect.sizeDelta = new Vector2((transform.childCount - 1) * grid.cellSize.x + (transform.childCount - 2) * grid.spacing.x, rect.sizeDelta.y);
	}

	public void FixedUpdate()
    {
        // Width fits every child plus the gaps between them, for example 4 cells of 100 with
        // spacing 10 give 430. This overrides the size set in Start.
        rect.sizeDelta = new Vector2(transform.childCount * grid.cellSize.x + (transform.childCount - 1) * grid.spacing.x, rect.sizeDelta.y);
        t = Time.fixedDeltaTime * 15; //always use fixedDeltaTime for this kind of thing. multiply by something to adjust speed to preference.
        if (t > 1) t = 1;
        // A fast fling reruns touchUp, so the snap target follows the content while it is still
        // moving.
        if (Mathf.Abs(scrollRect.velocity.x) > 800 && !done)
        {
            touchUp();
        }
        if (done == false)
        {      //if it's been calculated. If so, skip
				
            // 800 is the speed below which the lerp takes over from the ScrollRect's own motion.
            if (Mathf.Abs(scrollRect.velocity.x)<800)                   //if the scroll velocity is slow
            {                                           
                rect.localPosition = Vector2.Lerp(rect.localPosition, targetPos, t);  //lerp the position to the target snap position
                if (Vector3.Distance(rect.localPosition, targetPos) < 0.01f)     //if it's close enough
                {
                    rect.localPosition = targetPos;    //set to snap position, and stop recalculating
                    done = true;
                }

            }

        }
        // This is the content offset rounded to a whole cell and negated, which gives the x of the
        // child now in the centre. The exact float compare depends on the snap landing precisely.
        float currentChildX = Mathf.Round(rect.localPosition.x / (grid.cellSize.x + grid.spacing.x)) * (grid.cellSize.x + grid.spacing.x)*-1;
        // Child 0 is skipped and never scaled.
        for (int i=1;i<transform.childCount;i++) {
            Transform child = transform.GetChild (i);
            if (child.localPosition.x == currentChildX) {
                child.localScale = Vector3.Lerp(child.localScale,new Vector3(1f,1f,1f),t);
            } else {
                child.localScale = Vector3.Lerp(child.localScale,new Vector3(.75f,.75f,1f),t);
            }
        }
    }

	/// <summary>
	/// Stops the snap while a finger is down so it doesn't fight the drag.
	/// </summary>
	public void touchDown(){
		done = true;
	}


	public void touchUp(){
		float xPos=Mathf.Round (rect.localPosition.x / (grid.cellSize.x + grid.spacing.x)) * (grid.cellSize.x + grid.spacing.x);
		// Clamps the snap to half of the overflow on either side, the range where the content
		// still covers the viewport.
		xPos=Mathf.Sign(xPos)*Mathf.Min(Mathf.Abs(xPos), (rect.rect.width -scrollRect.GetComponent<RectTransform>().rect.width)/2);
		targetPos = new Vector2(xPos, 0);
		done = false;
	}
}
