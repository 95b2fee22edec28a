using System;
using System.Security.Cryptography;

/// <summary>
/// Random integers from a cryptographic generator.
/// </summary>
public static class RandomNumber
{
    private static readonly RNGCryptoServiceProvider m_generator = new RNGCryptoServiceProvider();

    /// <summary>
    /// Both bounds are inclusive. Only 256 byte values are used, so a range larger than 256 cannot
    /// reach every value. E.g. Between(1,3): byte 255 gives multiplier just under 1,
    /// floor(0.999*3)=2, so the result is 3.
    /// </summary>
    public static int Between(int minimumValue, int maximumValue)
    {
        byte[] randomNumber = new byte[1];

        m_generator.GetBytes(randomNumber);

        double randomByteValue = Convert.ToDouble(randomNumber[0]);

        // We are using Math.Max, and substracting 0.00000000001, 
        // to ensure the result doesn't equal 1, 
        // which would still be an invalid number 
        // Source: https://msdn.microsoft.com/en-us/library/system.security.cryptography.rngcryptoserviceprovider.rngcryptoserviceprovider(v=vs.110).aspx
        double multiplier = Math.Max(0, (randomByteValue / 255d) - 0.00000000001d);
        int range = maximumValue - minimumValue + 1;
        double randomValueInRange = Math.Floor(multiplier * range);
        return (int)(minimumValue + randomValueInRange);
    }

}
