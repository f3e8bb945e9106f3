/*
 * Steps a UI Image through images every timeBetweenAnimation seconds while enabled. The loop
 * starts again on each enable and stops on disable.
 */
using UnityEngine;   
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PortraitAnimation : MonoBehaviour
{
    public Sprite[] images;
    private int animIndex;
    private Image UIImage;
    public float timeBetweenAnimation = 0.5f;
	void Start ()
    {
        UIImage = GetComponent<Image>();
	}

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(Animate());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Animate()
    {
        while (true)
        {
            yield return new WaitForSeconds(timeBetweenAnimation);
            // The index moves on before the first swap, so with two or more images the first
            // sprite shown is images[1]. animIndex keeps its value across disable and enable.
            ++animIndex;
            if (animIndex >= images.Length)
            {
                animIndex = 0;
            }
            UIImage.sprite = images[animIndex];
        }
    }
}
