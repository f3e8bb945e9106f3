/*
 * Flip-book animator that swaps the mesh material's main texture through SpriteList, one frame
 * each time TimeStep seconds have passed since the last swap. BeginAnimate restarts at the first
 * texture and shows it at once. StopAnimate halts and restores the first texture. The serialized
 * begin and stop flags are editor triggers, each consumed on the next Update.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Material))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class SpriteAnimator : KBehavior
{

    public List<Texture> SpriteList;
    public float TimeStep = 1f;
    float _lastFrameTime = 0f;
    Material material;

    int _spritePos = 0;
    // To modify in editor, as I often do
    [SerializeField]
    bool _beginAnimation;
    bool _animating;
    [SerializeField]
    bool _stopAnimation;
    public bool PlayOnAwake;
    public bool NoLoop;


    private void Awake()
    {
        material = GetComponent<MeshRenderer>().material;
        if (PlayOnAwake)
        {
            BeginAnimate();
        }
    }

    private void OnEnable()
    {
        _spritePos = 0;
    }

    private void Update()
    {
        if (_beginAnimation)
        {
            _beginAnimation = false;
            BeginAnimate();
        }

        if (_stopAnimation)
        {
            _stopAnimation = false;
            StopAnimate();
        }

        // Animate Please
        if (_animating && _lastFrameTime + TimeStep <= Time.time)
        {
            PlayNextFrame();
        }

    }

    void PlayNextFrame()
    {
        // Loop
        if (_spritePos >= SpriteList.Count)
        {
            if(NoLoop)
            {
                StopAnimate();
                return;
            }
            _spritePos = 0;
        }
        // Change sprite
        material.mainTexture = SpriteList[_spritePos];
        _spritePos++;
        _lastFrameTime = Time.time;
    }

    public void BeginAnimate()
    {
        _animating = true;
        _spritePos = 0;
        PlayNextFrame();
    }

    public void StopAnimate()
    {
        _animating = false;
        material.mainTexture = SpriteList[0];
    }
}
