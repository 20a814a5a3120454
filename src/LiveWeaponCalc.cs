/*
 * Scales a base value by weapon level, with a separate multiplier table per stat for levels 1 to
 * 3, and rounds numbers half away from zero. Any other level yields 0.
 */
using UnityEngine;
using System;

public class LiveWeaponCalc
{
    /// <summary>
    /// A base of 8 gives 8, 10 and 11.2 for levels 1 to 3.
    /// </summary>
    public static float GetFieldViewRadius(int weaponLevel, float value)
    {
        float post = 0;
        switch (weaponLevel)
        {
            case 1:
                post = value;
                break;

            case 2:
                post = value * 1.25f;
                break;

            case 3:
                post = value * 1.4f;
                break;
            default:
                break;
        }


        return post;
    }

    /// <summary>
    /// A base of 100 gives 100, 110 and 115.
    /// </summary>
    public static float GetFieldViewAngle(int weaponLevel, float value)
    {
        float post = 0;
        switch (weaponLevel)
        {
            case 1:
                post = value;
                break;

            case 2:
                post = value * 1.1f;
                break;

            case 3:
                post = value * 1.15f;
                break;
            default:
                break;
        }


        return post;
    }



    /// <summary>
    /// A base of 18 gives 18, 22.5 and 24.3.
    /// </summary>
    public static float GetFieldViewHeigh(int weaponLevel, float value)
    {
        float post = 0;
        switch (weaponLevel)
        {
            case 1:
                post = value;
                break;

            case 2:
                post = value * 1.25f;
                break;

            case 3:
                post = value * 1.35f;
                break;
            default:
                break;
        }


        return post;
    }



    /// <summary>
    /// Level 2 adds 10 percent to the base and level 3 adds 18 percent.
    /// </summary>
    public static float GetHitValue(int weaponLevel, float value)
    {
        float post = 0;
        switch (weaponLevel)
        {
            case 1:
                post = value;
                break;

            case 2:
                post = value * 1.1f;
                break;

            case 3:
                post = value * 1.18f;
                break;
            default:
                break;
        }


        return post;
    }



    /// <summary>
    /// Rounds to x decimals by working on the magnitude and then restoring the sign. For example,
    /// -1.25 with x = 1 gives 12.5 + 0.5, which floors to 13, so the result is -1.3.
    /// </summary>
    public static float Round(double v, int x)
    {

        bool isNegative = false;

        if (v < 0)
        {
            isNegative = true;
            v = -v;

        }

        // An x of 0 or less leaves y at 1 and rounds to a whole number; y stays within int range
        // only up to x = 9.
        int y = 1;

        for (int i = 1; i <= x; i++)
        {
            y *= 10;
        }

        double p = Math.Floor(v * y + 0.5);

        v = p / y;

        if (isNegative)
        {
            v = -v;

        }
        return (float)v;

    }


}
