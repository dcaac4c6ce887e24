// Stand-in for the iTween tweening library, written from this game's calls: linear fades and moves on game time.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    float delay, time, elapsed;
    bool begun, move;
    float alpha;
    float[] alphaFrom;
    Renderer[] renderers;
    Vector3 from, to;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    // Fades the material alpha of the target's renderers, its children's too, after "delay" over "time" seconds.
    public static void FadeTo(GameObject target, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        t.alpha = Convert.ToSingle(args["alpha"]);
        t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        t.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        iTween t = target.AddComponent<iTween>();
        t.move = true;
        t.to = position;
        t.time = time;
    }

    // Runs from the value the target has when the tween starts, after its delay.
    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay - 0.0001f) return;
        if (!begun)
        {
            begun = true;
            from = transform.position;
            renderers = GetComponentsInChildren<Renderer>();
            alphaFrom = renderers.Select(r => r.material.color.a).ToArray();
        }
        float p = time <= 0 ? 1 : Math.Min(1, (elapsed - delay) / time);
        if (move) transform.position = from + (to - from) * p;
        else
            for (int i = 0; i < renderers.Length; i++)
            {
                Color c = renderers[i].material.color;
                c.a = alphaFrom[i] + (alpha - alphaFrom[i]) * p;
                renderers[i].material.color = c;
            }
        if (p >= 1) Destroy(this);
    }
}
