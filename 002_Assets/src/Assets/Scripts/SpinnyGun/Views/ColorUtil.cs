/*
 * Maps a float to a color using a list of value and color stops. Without lerp it returns the color
 * of the highest stop at or below the value. With lerp it blends between the nearest stop at or
 * below and the nearest stop at or above. A null or empty list logs an error and returns black.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpinnyGun
{
    [System.Serializable]
    public class FloatedColor
    {
        [SerializeField] public float value = -1;
        [SerializeField] public Color color = Color.black;

        /// <summary>
        /// shouldLerp picks between a stepped lookup and a blended lookup; the order of the list
        /// does not matter to either.
        /// </summary>
        public static Color GetColorFromFloat(float value, List<FloatedColor> colors, bool shouldLerp)
        {
            if (colors == null || colors.Count == 0)
            {
                Debug.LogError("No colors");
                return Color.black;
            }

            if (!shouldLerp)
            {
                // The sentinel starts at float.MinValue, so any real stop at or below the value
                // replaces it; if none qualifies, the sentinel's default black color is returned.
                FloatedColor currentClosestColor = new FloatedColor();
                currentClosestColor.value = float.MinValue;

                foreach (FloatedColor floatedColorTmp in colors)
                {
                    // The strict greater-than means that when two stops share a value, the first
                    // one in the list wins.
                    if ((floatedColorTmp.value <= value) && (floatedColorTmp.value > currentClosestColor.value))
                    {
                        currentClosestColor = floatedColorTmp;
                    }
                }

                if (currentClosestColor != null)
                {
                    return currentClosestColor.color;
                }

                Debug.LogError("Cant find " + value);
            }
            else
            {
                // Blending needs at least two stops, even though a single stop could match both
                // sides.
                if (colors.Count < 2)
                {
                    Debug.LogError("Not enough colors");
                    return Color.black;
                }

                // The lower bound starts at float.MinValue and the upper bound at float.MaxValue,
                // so each loop pass can only tighten them toward the value.
                FloatedColor firstClosestColor = new FloatedColor();
                firstClosestColor.value = float.MinValue;
                FloatedColor secondClosestColor = new FloatedColor();
                secondClosestColor.value = float.MaxValue;

                foreach (FloatedColor floatedColorTmp in colors)
                {
                    if ((floatedColorTmp.value <= value) && (floatedColorTmp.value > firstClosestColor.value))
                    {
                        firstClosestColor = floatedColorTmp;
                    }

                    if ((floatedColorTmp.value >= value) && (floatedColorTmp.value < secondClosestColor.value))
                    {
                        secondClosestColor = floatedColorTmp;
                    }
                }

                if ((firstClosestColor != null) && (secondClosestColor != null))
                {
                    float newValue = 0;
                    // When the value sits exactly on a stop, both bounds pick that stop; skipping
                    // the division avoids dividing by zero, and a weight of 0 returns that stop's
                    // color.
                    if (firstClosestColor.value != secondClosestColor.value)
                    {
                        // Example: stops 0 red and 10 blue with value 2.5 give (2.5 - 0) / (10 -
                        // 0) = 0.25, which is a quarter of the way from red to blue.
                        newValue = (value - firstClosestColor.value) /
                                   (secondClosestColor.value - firstClosestColor.value);
                    }

                    return Color.Lerp(firstClosestColor.color, secondClosestColor.color, newValue);
                }

                Debug.LogError("Cant find " + value);
            }

            return Color.black;
        }
    }
}
