/*
 * Handles labels wider than their parent. Each frame, Update compares the scaled text width with
 * the parent's width. On overflow it sets fade parameters on the label's own material and either
 * scrolls the text as a marquee or pins it at a fixed offset; otherwise it recentres the text and
 * turns the fade off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    public class LongTextHelper : MonoBehaviour
    {
        public float Speed = 100;
        public float FadeOutSize = 150;
        public bool FadeOutActive = true;
        public bool AnimationActive = false;

        public Shader ShaderUsed;

        private RectTransform _parentRect;
        private RectTransform _textRectT;
        private bool _restart;
        private float _animValue;
        private Material _fadeOutMaterial;

        private float TextRectWidth
        {
            get
            {
                return _textRectT.rect.width * _textRectT.transform.localScale.x;
            }
        }

        private void Start()
        {
            _parentRect = transform.parent.GetComponent<RectTransform>();
            _textRectT = GetComponent<RectTransform>();
            _restart = true;

            // Each label gets its own material instance, so setting its shader values affects no
            // other label.
            _fadeOutMaterial = new Material(ShaderUsed);
            Text textComponent = GetComponent<Text>();

            if (_fadeOutMaterial != null && textComponent != null)
            {
                textComponent.material = _fadeOutMaterial;
            }
        }

        private void Update()
        {
            if (CheckIfOverflow())
            {
                ApplyFadeOut();

                if (AnimationActive)
                {
                    DoAnimation();
                }
                else
                {
                    _restart = true;
                    // Offset -(parent - text)/2, e.g. parent 200 and text 300 give x = 50;
                    // _restart makes the marquee start from this offset when animation is turned
                    // on.
                    _textRectT.anchoredPosition = new Vector2(-(_parentRect.rect.width - TextRectWidth) / 2, 0);
                }
            }
            else
            {
                _textRectT.anchoredPosition = Vector2.zero;
                DeactivateFadeOut();
            }
        }

        private void DoAnimation()
        {
            if (_restart)
            {
                _animValue = -(_parentRect.rect.width - TextRectWidth) / 2;
                _restart = false;
            }

            _animValue -= Time.deltaTime * Speed;

            // With parent 200 and text 300, the text starts at 50 and moves left by Speed per
            // second; once below 50 - 300 = -250, it jumps to (200 + 300) / 2 = 250 and scrolls in
            // again.
            if (_animValue < -(_parentRect.rect.width - TextRectWidth) / 2 - TextRectWidth) _animValue = (_parentRect.rect.width + TextRectWidth) / 2;

            _textRectT.anchoredPosition = new Vector2(_animValue, 0);
        }

        private void ApplyFadeOut()
        {
            if (FadeOutActive)
            {
                ActivateFadeOut();
            }
            else
            {
                DeactivateFadeOut();
            }
        }

        private void ActivateFadeOut()
        {
            _fadeOutMaterial.SetFloat("_SizeLerp", FadeOutSize);
            Vector3[] corners = new Vector3[4];
            _parentRect.GetWorldCorners(corners);
            // GetWorldCorners fills corners clockwise from bottom-left, so corners[2] is the
            // parent's top-right corner and its x is a world-space position.
            _fadeOutMaterial.SetFloat("_EndLerp", corners[2].x);
        }

        private void DeactivateFadeOut()
        {
            _fadeOutMaterial.SetFloat("_SizeLerp", 0);
        }

        private bool CheckIfOverflow()
        {
            return TextRectWidth > _parentRect.rect.width;
        }

        private void OnDestroy()
        {
            // The label's own material goes with it.
            Destroy(_fadeOutMaterial);
        }
    }
}
