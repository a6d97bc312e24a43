/*
 * Drives a 2D orthographic map camera. It has two modes: following a Transform handed over through
 * the cameramove event, or easing toward a free target point set by dragging. Update reads input,
 * that is pinch or scroll zoom into cSize and mouse or touch drags into Targv, and it tracks
 * whether the gesture began over UI or with two fingers. LateUpdate then moves the camera toward
 * Targv, clamped to fixed bounds. After each move it broadcasts the camera's relative position
 * between those bounds on the followcameralight event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CameraMove : MonoBehaviour
{
    /// <summary>
    /// Holds the point the camera eases toward. Drags, the follow target and the bounds clamp all
    /// write to it, and LateUpdate reads it.
    /// </summary>
    private Vector3 Targv;

    private Vector3 downVector;

    private Camera thisCamera;

    /// <summary>
    /// Holds the desired orthographic size, kept within 8..18. The actual size is eased toward it,
    /// and on Android it also scales the follow speed.
    /// </summary>
    private float cSize = 5f;

    private bool isMove;

    /// <summary>
    /// Holds true while the current press started over UI, so that press neither pans nor raycasts.
    /// </summary>
    private bool isTouchUI;

    /// <summary>
    /// Set when two touches appear and cleared only when all touches are lifted, so the tail of a
    /// pinch does not turn into a pan.
    /// </summary>
    private bool isTwoTouch;

    private Transform targtransform;

    private Vector3 maxpos;

    private Vector3 minpos;

    /// <summary>
    /// When true, the follow target is released after one LateUpdate. The camera then keeps easing
    /// toward the last target position in free mode.
    /// </summary>
    private bool isMoveEndHide;

	/// <summary>
	/// Holds the previous pinch distance. -1 marks that no distance has been recorded yet.
	/// </summary>
	private float _last = -1.0f;

    private void Awake()
    {
        isMoveEndHide = false;
        _last = -1.0f;
        isTouchUI = false;
        // Sets the start position and the pan bounds. Only x and y are clamped, and z stays at -7.
        transform.position = new Vector3(-60.0f, -30.0f, -7f);
        maxpos = new Vector3(25f, 12f, 0f);
        minpos = new Vector3(-70f, -35f, 0f);
        thisCamera = transform.GetComponent<Camera>();
        EventManager.Instance.AddAction(EventEnum.cameramove, GetCall);
        Targv = transform.position;
        cSize = thisCamera.orthographicSize;
    }

    void Start()
    {

    }

    /// <summary>
    /// Null args clears follow mode. Otherwise args[0] is the Transform to follow and args[1] is
    /// the bool for isMoveEndHide. A new Transform is taken only when none is being followed, while
    /// the flag is always updated.
    /// </summary>
    private void GetCall(EventEnum _type, params object[] args) 
    {
        if (_type == EventEnum.cameramove) 
        {
            if (args == null)
            {
                targtransform = null;
                isMoveEndHide = false;
            }
            else 
            {
                if (targtransform == null) 
                {
                    targtransform = (Transform)args[0];
                }
                isMoveEndHide = (bool)args[1];
            }
        }
    }

    /// <summary>
    /// Runs after Update so that Targv already reflects this frame's drag. Vector3.Lerp clamps t to
    /// 1, so a long frame simply snaps to the target.
    /// </summary>
    private void LateUpdate()
    {
        if (targtransform != null)
        {
            Targv = targtransform.position;
            Targv.z = transform.position.z;
            // Unity's Vector3 != compares approximately, so movement stops once the camera is
            // within a tiny distance of the target.
            if (targtransform.position != transform.position)
            {
                Targv.x = Mathf.Clamp(Targv.x, minpos.x, maxpos.x);
                Targv.y = Mathf.Clamp(Targv.y, minpos.y, maxpos.y);
                if (Application.platform == RuntimePlatform.Android)
                {
                    // On Android the follow speed is twice the zoom size. At cSize 10 and 60 fps,
                    // t = 20/60, so about a third of the remaining gap is covered each frame.
                    var n = cSize * 2;
                    var m = Vector3.Lerp(transform.position, Targv, (n ) * Time.unscaledDeltaTime);
                    transform.position = m;
                }
                else
                {
                    // The fixed factor of 10 at 60 fps covers about a sixth of the remaining
                    // distance each frame.
                    var m = Vector3.Lerp(transform.position, Targv, (10) * Time.unscaledDeltaTime);
                    transform.position = m;
                }
                UpdateLightMove();
                if (isMoveEndHide)
                {
                    // Releases the target after a single step. Targv keeps the clamped target
                    // position, so the else branch finishes the approach.
                    targtransform = null;
                }
            }
        } 
        else
        {
            if (Targv != transform.position)
            {
                Targv.x = Mathf.Clamp(Targv.x, minpos.x, maxpos.x);
                Targv.y = Mathf.Clamp(Targv.y, minpos.y, maxpos.y);
                if (Application.platform == RuntimePlatform.Android)
                {
                    // Free mode on Android uses cSize alone, half the follow speed.
                    var n = cSize;
                    var m = Vector3.Lerp(transform.position, Targv, (n ) * Time.unscaledDeltaTime);
                    transform.position = m;
                }
                else
                {
                    var m = Vector3.Lerp(transform.position, Targv, (10) * Time.unscaledDeltaTime);
                    transform.position = m;
                }
                UpdateLightMove();
            }
        }
    }

    private void Update()
    {
        bool flag = false;
        // The change in finger distance is clamped to ±1 per frame and subtracted from cSize.
        // Spreading the fingers makes the size smaller and so zooms in.
        if (Application.platform == RuntimePlatform.Android && Input.touchCount == 2)
        {
            isTwoTouch = true;
            var current = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
            if (-1.0f == _last)
            {
                _last = current;
            }
            float my = current - _last;
            my = Mathf.Clamp(my, -1f, 1f);
            cSize -= my;
            cSize = Mathf.Clamp(cSize, 8, 18);
            thisCamera.orthographicSize = Mathf.Lerp(thisCamera.orthographicSize, cSize, 3.0f * Time.deltaTime);
            _last = current; 
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the editor, scrolling down lowers the size (zoom in) and scrolling up raises it,
            // by 0.4 per frame.
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                cSize -= 0.4f;
            }
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                cSize += 0.4f;
            }
            cSize = Mathf.Clamp(cSize, 8, 18);
            thisCamera.orthographicSize = Mathf.Lerp(thisCamera.orthographicSize, cSize, 3.0f * Time.deltaTime);
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the editor the UI check is redone every frame, while on Android it latches on the
            // first touch over UI until the release.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                isTouchUI = true;
            }
            else
            {
                isTouchUI = false;
            }
        }

        if (Application.platform == RuntimePlatform.Android && Input.touchCount > 0 && isTouchUI == false)
        {
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                isTouchUI = true;
            }
        }

        if (isTwoTouch == false)
        {
            if (flag == false)
            {
                // The press frame records the start, so on that frame addv is zero and no pan
                // happens until the pointer actually moves.
                if (Input.GetMouseButtonDown(0) && isTouchUI == false)
                {
                    downVector = Input.mousePosition;
                }
                if (Input.GetMouseButton(0) && isTouchUI == false)
                {
                    Vector3 upV = Input.mousePosition;
                    // The delta is taken per frame because downVector is moved to the current
                    // position each time.
                    Vector3 addv = upV - downVector;
                    if (addv.magnitude > 0f)
                    {
                        isMove = true;
                    }
                    downVector = upV;
                    if (isMove == true)
                    {
                        if (Application.platform == RuntimePlatform.WindowsEditor)
                        {
                            // Moves opposite to the drag, so the map follows the pointer. The
                            // target is measured from the current position, not from the previous
                            // Targv.
                            Targv = new Vector3(transform.position.x - addv.x * 0.1f, transform.position.y - addv.y * 0.1f, transform.position.z);
                        }
                        else
                        {
                            Targv = new Vector3(transform.position.x - addv.x * 0.05f, transform.position.y - addv.y * 0.05f, transform.position.z);
                        }
                    }
                }
                // A release without movement is treated as a tap and raycasts up to 20 units into
                // the scene. A release after a drag only resets isMove.
                if (isTouchUI == false && Input.GetMouseButtonUp(0))
                {
                    if (isMove == false)
                    {
                        RaycastHit hit;

                        if (Physics.Raycast(thisCamera.ScreenPointToRay(Input.mousePosition), out hit, 20.0f))
                        {
                            Debug.Log("点中了：" + hit.collider.gameObject.name);
                            if (hit.collider.gameObject.name == "Click")
                            {
                                flag = true;
                            }
                            if (hit.collider.gameObject.name == "mapmonster")
                            {
                                flag = true;
                            }
                        }
                    }
                    else
                    {
                        isMove = false;
                    }
                }
            }
        }
        // Clears the UI latch on every release, including releases that happened over UI.
        if (Input.GetMouseButtonUp(0))
        {
            isTouchUI = false;
        }
        if (isTwoTouch == true)
        {
            if (Input.touchCount <= 0)
            {
                isTwoTouch = false;
            }
        }
        if (Input.touchCount > 0)
        {
            UpdateTime();
        }
    }


    private void UpdateLightMove()
    {
        // The ratio is the distance to minpos over the sum of both distances, so it rises from
        // near 0 at minpos toward 1 at maxpos. The bounds have z 0 while the camera sits at z -7,
        // so the ratio never quite reaches either end.
        float useDis = (transform.position - minpos).magnitude;
        float totalDis = (transform.position - maxpos).magnitude;
        float sum = useDis + totalDis;
        float per = useDis / sum;

        EventManager.Instance.CallAction(EventEnum.followcameralight, per);
    }

    private void UpdateTime() 
    {
    }

    /// <summary>
    /// Destroys only this component, not the camera GameObject. OnDestroy then unsubscribes from
    /// the event.
    /// </summary>
    public void ResetCamare()
    {
        Destroy(this);
    }

    private void OnDestroy()
    {
        EventManager.Instance.RemoveAction(EventEnum.cameramove, GetCall);
    }
}
