// Stand-in for EZ Camera Shake's CameraShaker: a component on the camera that keeps each shake
// started with ShakeOnce, fades it in and out over game time and offsets the camera's local
// position by the summed strength while any shake lasts.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        private const float PositionInfluence = 0.15f;

        private class Shake
        {
            public float Magnitude;
            public float Roughness;
            public float FadeInTime;
            public float FadeOutTime;
            public float Time;
        }

        private readonly List<Shake> m_shakes = new List<Shake>();

        private readonly System.Random m_random = new System.Random();

        private Vector3 m_restPosition;

        private void Awake()
        {
            Instance = this;
        }

        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            if (m_shakes.Count == 0)
            {
                m_restPosition = transform.localPosition;
            }

            Shake shake = new Shake();
            shake.Magnitude = magnitude;
            shake.Roughness = roughness;
            shake.FadeInTime = fadeInTime;
            shake.FadeOutTime = fadeOutTime;
            m_shakes.Add(shake);
        }

        private void Update()
        {
            if (m_shakes.Count == 0)
            {
                return;
            }

            float amount = 0f;
            for (int i = m_shakes.Count - 1; i >= 0; i--)
            {
                Shake shake = m_shakes[i];
                shake.Time += Time.deltaTime;

                float strength;
                if (shake.Time < shake.FadeInTime)
                {
                    strength = shake.Time / shake.FadeInTime;
                }
                else
                {
                    float fadingOut = shake.Time - shake.FadeInTime;
                    strength = shake.FadeOutTime > 0f ? 1f - fadingOut / shake.FadeOutTime : 0f;
                }

                if (strength <= 0f)
                {
                    m_shakes.RemoveAt(i);
                }
                else
                {
                    amount += shake.Magnitude * strength;
                }
            }

            // Once the last shake has faded the camera is back at its resting position.
            float scale = amount * PositionInfluence;
            transform.localPosition = m_restPosition + new Vector3(Noise() * scale, Noise() * scale, 0f);
        }

        private float Noise()
        {
            return (float)(m_random.NextDouble() * 2.0 - 1.0);
        }
    }
}
