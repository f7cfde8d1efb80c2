using System;
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// Plays an animation by iterating through a set of textures.
    /// </summary>
    public class ImageAnimator : MonoBehaviour
    {
        /// <summary>
        /// List of sprites to iterate through to create an animation.
        /// </summary>
        public Sprite[] sprites;

        /// <summary>
        /// Starts the animation playing when the scene starts.
        /// </summary>
        public bool IsPlayOnEnable = true;

        /// <summary>
        /// Animation speed.
        /// </summary>
        public float framesPerSecond;

        /// <summary>
        /// Whether to loop the animation.
        /// </summary>
        public bool IsLoop = true;

        /// <summary>
        /// 结束时隐藏
        /// </summary>
        public bool IsHideWhenEnd = false;
        /// <summary>
        /// If set, the sprite is not reset to the first frame when a non-looping animation stops.
        /// </summary>
        public bool IsStayAtEnd = false;

        /// <summary>
        /// 动画是否播放
        /// </summary>
        private bool mActive = true;

        /// <summary>
        /// 当前播放序号
        /// </summary>
        private int mCurIndex = 0;
        /// <summary>
        /// Elapsed time since last iteration.
        /// </summary>
        private float mUpdate;
        private Image showImage;

        [ContextMenu("Sort Sprites by Name")]
        void SortSpriteByName()
        {
            // An empty array is left as it is.
            if (sprites.Length > 0)
            {
                string firstName = sprites[0].name;
                if (firstName.Contains("_"))
                {
                    // Names with an underscore are sorted by the integer after the first
                    // underscore. If any name has no number there, int.Parse or the index throws.
                    Array.Sort(sprites, (a, b) =>
                    {
                        var aNum = int.Parse(a.name.Split('_')[1]);
                        var bNum = int.Parse(b.name.Split('_')[1]);
                        return aNum.CompareTo(bNum);
                    });
                }
                else
                {
                    Array.Sort(sprites, (a, b) =>
                    {
                        return a.name.CompareTo(b.name);
                    });
                }
            }
        }

        private void OnEnable()
        {
            // Every enable restarts from the first frame.
            mCurIndex = 0;

            if (IsPlayOnEnable)
            {
                mActive = true;
            }
            else
            {
                mActive = false;
            }

            mDelta = 0.0f;
        }

        // Init
        private void Awake()
        {
            showImage = GetComponent<Image>();

            if (framesPerSecond > 0.0f)
            {
                // mUpdate is set here but Update never reads it; Update times frames with mDelta
                // and frameInterval.
                mUpdate = Time.time + 1f / framesPerSecond;
            }

            // With framesPerSecond at 0 this gives infinity, but Update skips when framesPerSecond
            // is 0.
            frameInterval = 1 / framesPerSecond;
        }

        public void SetFrameTime(float time)
        {
            // time is the total clip length, so the frame interval becomes time divided by
            // framesPerSecond. For example, 2 and 20 give 0.1 seconds.
            frameInterval = time / framesPerSecond;
        }

        private float frameInterval = 0;
        private float mDelta = 0f;

        // Update is called once per frame
        void Update()
        {
            if (mActive && framesPerSecond != 0)
            {
                if (sprites != null && sprites.Length > 0)
                {
                    mDelta += Time.deltaTime;
                    if (frameInterval < mDelta)
                    {
                        // Keeps any leftover time so the frame rate holds on uneven frames. An interval
                        // of 0 or less advances one frame per Update.
                        mDelta = (frameInterval > 0f) ? mDelta - frameInterval : 0f;

                        mCurIndex++;
                        // OnAnimEnd sets mCurIndex to 0 before the sprite is read, so the index
                        // stays in range.
                        if (mCurIndex >= sprites.Length)
                        {
                            OnAnimEnd();
                        }

                        if (showImage != null)
                        {
                            // mActive has just been changed by OnAnimEnd, so a stopped clip shows
                            // its first frame unless IsStayAtEnd is set.
                            if (mActive)
                            {
                                showImage.sprite = sprites[mCurIndex];
                            }
                            else
                            {
                                if (!IsStayAtEnd)
                                {
                                    showImage.sprite = sprites[0];
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Play()
        {
            mCurIndex = 0;
            // Shows the first frame at once instead of waiting one frame interval.
            showImage.sprite = sprites[mCurIndex];

            mActive = true;

            mDelta = 0;

        }

        public void OnAnimEnd()
        {
            mCurIndex = 0;

            // A clip that hides when it ends stops even if IsLoop is set.
            if (IsHideWhenEnd)
            {
                mActive = false;
                gameObject.SetActive(false);
            }
            else
            {
                mActive = IsLoop;
            }
        }
    }
