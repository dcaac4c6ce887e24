/*
 * Turns keyboard, gamepad, touch and mouse input into actions on GameObjects carrying a Button
 * component. Arrow keys and the stick move the focused target along each Button's Up, Down, Left
 * and Right links, and Submit fires the target's callbacks. A touch that travels far enough
 * becomes one four-way flick, which goes to every IKeyListener in the scene and to the OnFlick
 * delegate. Mouse releases raycast at the cursor and fire the callbacks of the Buttons they hit.
 * SetAutoOrder fills those direction links from button positions, so it should run before arrow
 * navigation is used.
 */
using UnityEngine;
public class KeyInput:MonoBehaviour{
    /// <summary>
    /// The focused object; it must be assigned before the first arrow or Submit input, since Update
    /// calls GetComponent on it.
    /// </summary>
    public GameObject target;
    public enum Direction{Neutral,Up,Down,Left,Right}

    //十字キーリピートインターバル用周期的フラグ
    private bool repeatFlag=false;
    /// <summary>
    /// Set when a flick fires and cleared only when no finger touches, so one touch gesture yields
    /// at most one flick.
    /// </summary>
    private bool flickInterval=false;
    private bool submitFlag=false;

    private bool isClick = false;
    /// <summary>
    /// Screen position of the last mouse press, compared on release to tell a click from a drag.
    /// </summary>
    private Vector2 lastClick;
    /// <summary>
    /// Origin of the current flick measurement; it is reset when a touch begins and again after
    /// each flick.
    /// </summary>
    private Touch firstTouch;
    
    //コールバック集合
    public System.Action<Direction> OnArrowKey;
    //第二引数は入力した指の本数
    public System.Action<Direction,int> OnFlick;
    public System.Action OnCenterKey;
    public System.Action OnCancelKey;
    /// <summary>
    /// The first argument is a position and the second a movement delta; for the mouse wheel the
    /// position is zero.
    /// </summary>
    public System.Action<Vector2,Vector2> OnScroll; 

	// Use this for initialization
	void Awake () {
        Game.vc=this;
	}
	void Start () {

	}
	// Update is called once per frame
	void Update () {

        // The else-if chain handles at most one of Up, Right, Down, Left or Submit per frame, in
        // that priority; a key press acts on every press, while the axis path needs repeatFlag
        // clear.
        if (Input.GetKeyDown(KeyCode.UpArrow) || (Input.GetAxis ("Vertical") >= 0.5 && !repeatFlag)) {
            // A target without a Button ignores the direction, but repeatFlag is still set below.
            if (target.GetComponent<Button> () != null) {

                Button button = target.GetComponent<Button> ();

                // Focus moves only when the neighbour also has a Button.
                if (button.Up != null && button.Up.GetComponent<Button> () != null) {

                    target = button.Up;

                } else if (button.Up != null && button.UpMethod != null) {
                    // The message is sent to the Up object itself, so a neighbour with no Button
                    // is called by name instead of becoming the new target; with no neighbour,
                    // nothing is sent.
                    button.Up.SendMessage (button.UpMethod);
                }
            }
            repeatFlag = true;

        } else if (Input.GetKeyDown (KeyCode.RightArrow) || (Input.GetAxis ("Horizontal") >= 0.5 && !repeatFlag)) {

            if (target.GetComponent<Button> () != null) {

                Button button = target.GetComponent<Button> ();
              
                if (button.Right != null && button.Right.GetComponent<Button> () != null) {

                    target = button.Right;

                } else if (button.Right != null && button.RightMethod != null) {
                    button.Right.SendMessage (button.RightMethod);
                }
            }
            repeatFlag = true;

        } else if (Input.GetKeyDown (KeyCode.DownArrow) || (Input.GetAxis ("Vertical") <= -0.5 && !repeatFlag)) {

            if (target.GetComponent<Button> () != null) {
                
                Button button = target.GetComponent<Button> ();

                if (button.Down != null && button.Down.GetComponent<Button> () != null) {
                   
                    target = button.Down;

                } else if (button.Down != null && button.DownMethod != null) {
                    button.Down.SendMessage (button.DownMethod);
                }
            }
            repeatFlag = true;

        } else if (Input.GetKeyDown (KeyCode.LeftArrow) || (Input.GetAxis ("Horizontal") <= -0.5 && !repeatFlag)) {

            if (target.GetComponent<Button> () != null) {

                Button button = target.GetComponent<Button> ();

                if (button.Left != null && button.Left.GetComponent<Button> () != null) {
                   
                    target = button.Left;

                } else if (button.Left != null && button.LeftMethod != null) {
                    button.Left.SendMessage (button.LeftMethod);
                }
            }
            // Every direction sets repeatFlag, so a held stick moves once until it returns to neutral.
            repeatFlag = true;

        } else if (Input.GetKeyDown (KeyCode.JoystickButton1) || (Input.GetAxis ("Submit") >= 0.5 && !submitFlag)) {

            // A held Submit axis activates once, until it drops below 0.5.
            submitFlag = Input.GetAxis ("Submit") >= 0.5;
            // Callbacks run in the order OnClicked, OnPressed, OnReleased, then the message to
            // ActionTarget.
            if (target.GetComponent<Button> () != null) {
                Button button = target.GetComponent<Button> ();
                if (button.OnClicked != null) {
                    button.OnClicked ();
                }
                if (button.OnPressed != null) {
                    button.OnPressed ();
                }
                if (button.OnReleased != null) {
                    button.OnReleased ();
                }
                if (button.ActionTarget != null) {
                    button.ActionTarget.SendMessage (button.ActionMethod);
                }
            }
            
        }

        // Re-arming needs both axes under 0.1, not just under 0.5; for example, a stick that
        // drifts back to 0.3 after a move does not repeat it.
        if (Mathf.Abs (Input.GetAxis ("Horizontal")) < 0.1 && Mathf.Abs (Input.GetAxis ("Vertical")) < 0.1) {
            repeatFlag = false;
        }
        if (Input.GetAxis ("Submit") < 0.5) {
            submitFlag = false;
        }

        // Only the first touch is read; further fingers do not change the result.
        if (Input.touchCount > 0) {
            if (Input.touches [0].phase == TouchPhase.Began) {
                firstTouch = Input.touches [0];
            }

            // The 35-pixel threshold is measured in screen pixels from firstTouch to the current
            // touch position.
            if (Vector2.Distance (Input.touches [0].position, firstTouch.position) > 35.0f) {
                Vector2 pos = Input.touches [0].position - firstTouch.position;
                // Converts radians to degrees in the range -180 to 180; a move of (0, 40) gives
                // 90, and (-40, 0) gives 180.
                float angle = 360 / (2 * Mathf.PI) * Mathf.Atan2 (pos.y, pos.x);
                Direction dir = Direction.Neutral;
                // Each sector spans 90 degrees around an axis, and every boundary falls into
                // exactly one sector: 45 goes to Right, 135 to Up, -135 to Left and -45 to Down.
                if (angle > -45 && angle <= 45) {
                    dir = Direction.Right;
                }
                if (angle > 45 && angle <= 135) {
                    dir = Direction.Up;
                }
                if (angle > 135 && angle <= 180 || (angle >= -180 && angle <= -135)) {
                    dir = Direction.Left;
                }
                if (angle > -135 && angle <= -45) {
                    dir = Direction.Down;
                }

                // The finger count passed on is always 1, whatever touchCount is.
                if (dir != Direction.Neutral && !flickInterval) {
                    flickInterval = true;
                    firstTouch = Input.touches [0];

                    // Listeners are looked up on every flick, so objects created or destroyed
                    // mid-scene are included.
                    IKeyListener[] objects=Game.FindObjectsOfInterface<IKeyListener> ();

                    foreach (IKeyListener obj in objects) {
                        obj.OnFlick (dir, 1);
                    }
                    if(OnFlick!=null)
                    {
                        OnFlick (dir, 1);
                    }
                }
            }

            // Runs on every frame that has a touch, including the frame a flick fires.
            if(OnScroll!=null)
            {
                OnScroll(Input.touches[0].position,Input.touches[0].deltaPosition);
            }
        }else{
            flickInterval=false;
        }

        // A press only records the start position; the Button callbacks wait for the release.
        if (Input.GetMouseButtonDown (0)) {
            lastClick = Input.mousePosition;

            RaycastHit2D ray = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);
        } else if (Input.GetMouseButtonUp (0)) {
            // A zero-length ray returns every collider under the cursor's world point.
            RaycastHit2D[] ray = Physics2D.RaycastAll (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);

            if (ray != null && ray.Length > 0) {
                foreach (RaycastHit2D r in ray) {

                    Debug.Log ("Hit" + r.collider.gameObject.name);

                    if (r.collider.gameObject.GetComponent<Button> () == null) {
                        continue;
                    }
                    Button button = r.collider.gameObject.GetComponent<Button> ();

                    // OnReleased fires for each hit Button even after a drag, while OnClicked
                    // needs the cursor to have moved under 25 pixels since the press.
                    if (button != null && button.OnReleased != null) {
                        button.OnReleased ();
                    }

                    if (Vector2.Distance (lastClick, Input.mousePosition) < 25.0f) {
                        if (button != null && button.OnClicked != null) {
                            button.OnClicked ();
                        }
                    }

                    // A Breakable button stops the loop, so the hits after it get neither
                    // callback.
                    if (button.Breakable) {
                        break;
                    }
                }
            }
        }
        // The wheel value is scaled by 100, so a reading of 0.2 sends a vertical delta of 20;
        // readings of 0.1 or less are ignored.
        if(Mathf.Abs(Input.GetAxis("Mouse ScrollWheel"))>0.1 && OnScroll!=null)
        {
            OnScroll(new Vector2(0,0),new Vector2(0,Input.GetAxis("Mouse ScrollWheel")*100f));
        }
	}

    /// <summary>
    /// For each button, picks the nearest other button on each side by weighted Manhattan distance
    /// and links it as Right, Left, Down or Up, which takes n squared distance checks. A side with
    /// no candidate keeps its previous link. Raising xWeight makes horizontal offset count more,
    /// which favours neighbours in the same column for Up and Down.
    /// </summary>
    public static void SetAutoOrder(Button[] list=null, float xWeight=1f, float yWeight=1f)
    {
        // Without a list, every Button in the scene is linked.
        if (list == null) list=GameObject.FindObjectsOfType<Button>();

        foreach (Button self in list) {
            Button nr = null;
            Button nl = null;
            Button nt = null;
            Button nb = null;

            // Self is in the list too, but the strict comparisons below always exclude it.
            foreach (Button s in list) {

                // One button can be the candidate on both a horizontal and a vertical side; for
                // self at (0,0), (2,0) at distance 2 beats (1,3) at distance 4 as the right
                // neighbour, while (1,3) can still become Up.
                if (self.X < s.X) {
                    if (nr == null) {
                        nr = s;
                    } else {
                        // The strict less-than keeps the earlier button when two distances tie.
                        if (getMLength (self.gameObject, s.gameObject, xWeight, yWeight) < getMLength (self.gameObject, nr.gameObject, xWeight, yWeight)) {
                            nr = s;
                        }
                    }
                }

                if (self.X > s.X) {
                    if (nl == null) {
                        nl = s;
                    } else {
                        if (getMLength (self.gameObject, s.gameObject, xWeight, yWeight) < getMLength (self.gameObject, nl.gameObject, xWeight, yWeight)) {
                            nl = s;
                        }
                    }
                }

                // Buttons with a smaller Y (lower on screen) fill nb, which becomes Down.
                if (self.Y > s.Y) {
                    if (nb == null) {
                        nb = s;
                    } else {
                        if (getMLength (self.gameObject, s.gameObject, xWeight, yWeight) < getMLength (self.gameObject, nb.gameObject, xWeight, yWeight)) {
                            nb = s;
                        }
                    }
                }

                if (self.Y < s.Y) {
                    if (nt == null) {
                        nt = s;
                    } else {
                        if (getMLength (self.gameObject, s.gameObject, xWeight, yWeight) < getMLength (self.gameObject, nt.gameObject, xWeight, yWeight)) {
                            nt = s;
                        }
                    }
                }
            }

            if(nt!=null){
                self.Up=nt.gameObject;
            }
            if (nb!=null){
                self.Down=nb.gameObject;
            }
            if (nl!=null){
                self.Left=nl.gameObject;
            }
            if (nr!=null){
                self.Right=nr.gameObject;
            }


        }
    }

    /// <summary>
    /// Returns |dx|*xWeight + |dy|*yWeight in world units; with both weights 1, objects at (0,0)
    /// and (3,4) give 7. A null object gives float.MaxValue, so it never wins a comparison.
    /// </summary>
    private static double getMLength(GameObject b,GameObject t,float xWeight,float yWeight){
        if (b == null || t == null) {
            return float.MaxValue;
        }
        return Mathf.Abs(b.transform.position.x - t.transform.position.x)*xWeight + Mathf.Abs (b.transform.position.y - t.transform.position.y)*yWeight;
    }
}
