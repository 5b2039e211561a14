/*
 * Builds an alias table from the given weights, so that Next draws an index with probability
 * proportional to its weight in constant time.
 */
using UnityEngine;

public class FastSample
{
    float[] distro;
    int[] aliases;
    float mean;

    public FastSample(params float[] initDistro)
    {
        distro = new float[initDistro.Length];

        float sum = 0.0f;

        for (int i = 0; i < distro.Length; i++)
        {
            distro[i] = initDistro[i];
            sum += distro[i];
        }

        mean = sum / distro.Length;

        // Indices below the mean fill the array from the front and the rest from the back;
        // upperIndex then points at the first entry at or above the mean.
        int[] smallerNodes = new int[distro.Length];
        int smallIndex = 0;
        int upperIndex = smallerNodes.Length - 1;

        for (int i = 0; i < distro.Length; i++)
        {
            if (distro[i] < mean)
            {
                smallerNodes[smallIndex++] = i;
            }
            else
            {
                smallerNodes[upperIndex--] = i;
            }
        }

        upperIndex = upperIndex + 1;

        aliases = new int[distro.Length];

        // Each entry is topped up to the mean from the current large entry and aliased to it. A
        // large entry pushed below the mean is passed over, then handled as small when the loop
        // reaches it.
        for (int i = 0; i < (smallerNodes.Length - 1); i++)
        {
            int smallIdx = smallerNodes[i];

            float error = mean - distro[smallIdx];

            int upIdx = smallerNodes[upperIndex];

            distro[upIdx] = distro[upIdx] - error;

            aliases[smallIdx] = upIdx;

            if (distro[upIdx] < mean)
            {
                upperIndex = upperIndex + 1;
            }
        }

        // The final entry is aliased to itself.
        aliases[smallerNodes[smallerNodes.Length - 1]] = smallerNodes[smallerNodes.Length - 1];
    }

    public int Next()
    {
        float rndTmp = RandFuncs.Rnd() * distro.Length;
        // Min keeps the index in range if Rnd returns exactly 1.
        int index = Mathf.Min(Mathf.FloorToInt(rndTmp), distro.Length - 1);

        // The fraction of rndTmp picks a height within the column. With weights 1 and 3 the mean
        // is 2, and column 0 returns 0 only when y < 1, so index 0 comes up 25% of the time.
        float y = (rndTmp - index) * mean;

        if (y < distro[index])
        {
            return index;
        }
        else
        {
            return aliases[index];
        }
    }
}
