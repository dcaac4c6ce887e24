/*
 * Base component for sprites that adds frame-counted animation, scaling, size queries and x and y
 * position properties. FixedUpdate advances a frame counter and picks the sprite for the current
 * frame. SetAnimation loads the frames through Game.
 */
using UnityEngine;

public class SpriteBase:MonoBehaviour{

    public Vector2 InitalPos;

    //アニメ用
    public Sprite[] Animation;//インターバル経過ごとに切り替わるスプライト
    public int AnimationInterval;//インターバル
    public int[] TimingArray;

   
    protected int CurrentFrame=0;//フレーム数

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Scale(Vector3 value){
        // The value is multiplied by 100 before being passed on.
        gameObject.ScaleTo (value * 100);
    }


    //インターバルごとにスプライト切り替え
    void FixedUpdate () {
        CurrentFrame++;

        if (Animation != null && GetComponent<SpriteRenderer> () != null && AnimationInterval>0) {
            // With an interval of 5 and 3 sprites, counter values 5 to 9 show sprite 1, 10 to 14
            // sprite 2, and 15 wraps back to sprite 0.
            GetComponent<SpriteRenderer> ().sprite = Animation [CurrentFrame / AnimationInterval % Animation.Length];
        }
	}

    public void SetAnimation(int interval, string[] anim){
        Animation=Game.NewFrameAnimation (anim);
        AnimationInterval = interval;
    }

    public float Width(){
        // Returns 0 when there is no Renderer.
        if (GetComponent<Renderer> ()) {
            return GetComponent<Renderer>().bounds.size.x;
        }
        return 0;
    }

    public float Height(){
        if (GetComponent<Renderer> ()) {
            return GetComponent<Renderer>().bounds.size.y;
        }
        return 0;
    }

    public float X{
        get{
            return gameObject.transform.position.x;
        }
        set{
            // position is a struct copy, so it is changed and then written back.
            Vector3 vec=gameObject.transform.position;
            vec.x=value;
            gameObject.transform.position=vec;
        }
    }

    public float Y{
        get{
            return gameObject.transform.position.y;
        }
        set{
            Vector3 vec=gameObject.transform.position;
            vec.y=value;
            gameObject.transform.position=vec;
        }
    }

}
