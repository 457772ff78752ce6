/*
 * Plays the logos one at a time on a LeanTween sequence, then loads the next scene in build order.
 * For each logo it shows the logo and fades the canvas group over 5 s along animationCurve, hiding
 * the logo when done. At the same time it scales the logo from 1 to 1.5 over 3 s, then waits 5 s.
 * speedScale scales the whole sequence's timing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroAnimation : MonoBehaviour
{
    public GameObject[] logos;
    public CanvasGroup cg;

    public AnimationCurve animationCurve;

    public float speedScale = 1f;
    
    private void Start()
    {
        cg.alpha = 0;
        
        foreach (var go in logos)
        {
            go.SetActive(false);
        }

        var sequence = LeanTween.sequence(true);
        foreach (var logo in logos)
        {
            sequence.append(() =>
            {
                logo.SetActive(true);
                // A 0-second tween that resets the scale to 1 before the growth tween starts.
                LeanTween.scale(logo, Vector3.one, 0f);
                LeanTween.alphaCanvas(cg, 1f, 5f)
                    .setEase(animationCurve).setOnComplete(() => logo.SetActive(false));
                LeanTween.scale(logo, Vector3.one*1.5f, 3f)
                    .setEaseOutQuad();
            });
            sequence.append(5f);
        }

        sequence.append(() => { SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1); });
        sequence.setScale(speedScale);
    }
    
}
