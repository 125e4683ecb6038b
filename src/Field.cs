/*
 * Shrinks or breaks the playing field apart over one play. Init gathers the breakable parts and
 * sizes the coroutine slots. Reset must follow Init each round: it restores scale, positions and
 * colours, and derives the per-part break interval from FieldManager's play time. After that, each
 * frame calls either UpdateStatus, which shrinks the field, or UpdateStatusForBreak, which starts
 * timed part collapses; these share timer, currentIndex and the coroutine slots.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Field : MonoBehaviour
{
    [SerializeField] private Transform SpawnPointParent;
    [SerializeField] private Transform BreakablePartParent;
    private List<Transform> BreakableParts = new List<Transform>();

    private float            timer;
    private int              currentIndex;
    private float            breakPerTime;
    private Coroutine[]      coroutines;
    private Transform[]      spawnPoints;

    /// <summary>
    /// Children of SpawnPointParent are read on the first access and cached, so spawn points added
    /// or removed later are not seen.
    /// </summary>
    public Transform[] SpawnPoints {
        get {
            if(spawnPoints == null) {
                var count = SpawnPointParent.childCount;
                spawnPoints = new Transform[count];
                for(var i = 0; i < count; i++) {
                    spawnPoints[i] = SpawnPointParent.GetChild(i);
                }
            }
            return spawnPoints;
        }
    }
    public void Init()
    {
        // Walks the children from last to first, so BreakableParts[0] is the last child and
        // breaking proceeds in reverse hierarchy order.
        for(var i = BreakablePartParent.childCount - 1; i >= 0; i--) {
            BreakableParts.Add(BreakablePartParent.GetChild(i));
        }
        coroutines = new Coroutine[BreakablePartParent.childCount];

    }
    public void Reset()
    {
        transform.localScale = Vector3.one;
        foreach(var part in BreakableParts) {
            part.localPosition = Vector3.zero;
            part.localRotation = Quaternion.identity;
            foreach(var mat in part.GetComponent<MeshRenderer>().materials) {
                mat.color = Color.white;
            }
        }
        timer = 0;
        // Example: a 60 s play with 10 parts gives one new break every 6 s.
        breakPerTime = FieldManager.Instance.TimeofOnePlay / BreakableParts.Count;
        for(var i = 0; i < coroutines.Length; i++) {
            if(coroutines[i] != null) {
                StopCoroutine(coroutines[i]);
                coroutines[i] = null;
            }
        }
        currentIndex = 0;
    }

    public void UpdateStatus()
    {
        // The step is 1/TimeofOnePlay per second on x and z. Starting from scale 1 with a 60 s
        // play, x falls below 0.25 after about 45 s and then stays there.
        if(transform.localScale.x < 0.25f)
            return;

        transform.localScale -= new Vector3(1, 0, 1) / FieldManager.Instance.TimeofOnePlay * Time.deltaTime;
    }

    public void UpdateStatusForBreak()
    {
        timer += Time.deltaTime;
        // Example: with breakPerTime 6 and timer 13, the index is 2. A part starts only when the
        // index rises, and it is the part just behind the new index, so reaching index 1 at 6 s
        // starts part 0.
        var breakingIndex = (int)(timer / breakPerTime);
        if (breakingIndex >= BreakableParts.Count)
            return;

        if(breakingIndex > currentIndex) {
            coroutines[breakingIndex - 1] = StartCoroutine(BreakPart(breakingIndex - 1));
        }
        currentIndex = breakingIndex;
    }

    IEnumerator BreakPart(int idx)
    {
        // Each part needs at least two materials. Both blink between the tinted colour and white
        // twice over 2.4 s, then the part drops to world Y -20 over 4 s with an accelerating ease;
        // Reset puts back its local position and colour.
        var part = BreakableParts[idx].GetComponent<MeshRenderer>();
        part.materials[0].DOColor(Color.red + Color.gray, 0.6f);
        part.materials[1].DOColor(Color.red + Color.gray, 0.6f);
        yield return new WaitForSeconds(0.6f);
        part.materials[0].DOColor(Color.white, 0.6f);
        part.materials[1].DOColor(Color.white, 0.6f);
        yield return new WaitForSeconds(0.6f);
        part.materials[0].DOColor(Color.red + Color.gray, 0.6f);
        part.materials[1].DOColor(Color.red + Color.gray, 0.6f);
        yield return new WaitForSeconds(0.6f);
        part.materials[0].DOColor(Color.white, 0.6f);
        part.materials[1].DOColor(Color.white, 0.6f);
        yield return new WaitForSeconds(0.6f);

        BreakableParts[idx].DOMoveY(-20, 4).SetEase(Ease.InQuad);
        // Clearing the slot keeps Reset from stopping a coroutine that has already finished.
        coroutines[idx] = null;
    }
}
