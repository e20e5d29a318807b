/*
 * Produces random short codes by drawing each character uniformly from a charset with a
 * cryptographic random source. The constructors fix the charset and the length, and NewId builds
 * each code independently of earlier ones.
 */
using System.Security.Cryptography;

namespace Ixnezo.Application.rennovia.Common.Business.Helpers.Generators;

/// <summary>
/// Provides probabilistically unique identifiers.
/// </summary>
public class TinyHash : IIdGenerator<string>
{
    #region Public Members

    /// <summary>
    /// Defines the default character set for the short codes - uppercase alphanumeric (email-readable).
    /// </summary>
    public const string DefaultCharset = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>
    /// Defines the default short code length.
    /// </summary>
    public const int DefaultLength = 5;

    /// <summary>
    /// Generates a <see cref="string"/> hash with a length of 'length', where each character is drawn from 'charset'.
    /// </summary>
    /// <returns><see cref="string"/></returns>
    public string NewId()
    {
        var result = new char[_length];

        using var rng = RandomNumberGenerator.Create();
        
        var charsetLen = _charset.Length;
        // For the 36-character default, maxAllowed is 119304647 × 36 = 4294967292, so only the
        // four highest draws are rejected and each index then has exactly equal odds.
        var maxAllowed = (4294967295L / charsetLen) * charsetLen; // Rejection sampling for a uniform distribution that isn't modulo-biased.

        var random = new byte[4];
        
        // i advances only on an accepted draw, so a returned code always has every position
        // filled, however many draws that takes.
        for (var i = 0; i < result.Length;)
        {
            rng.GetBytes(random);

            var value = BitConverter.ToUInt32(random, 0);
            
            if (value >= maxAllowed)
                continue; // Discard values >= maxAllowed.

            var index = (int) (value % charsetLen);
            
            result[i] = _charset[index];
            
            ++i;
        }

        return new string(result);
    }

    #endregion
    
    #region Constructor(s)

    public TinyHash(string charset, int length)
    {
        // An empty charset would make the maxAllowed division divide by zero, so it is refused
        // along with null.
        if (string.IsNullOrEmpty(charset)) 
            throw new ArgumentNullException(nameof(charset));
        if (length < 1)
            throw new ArgumentOutOfRangeException(nameof(length));
        
        _charset = charset;
        _length = length;
    }
    
    public TinyHash(int length) : this(DefaultCharset, length) { }
    
    /// <summary>
    /// The defaults allow 36^5 = 60,466,176 distinct codes.
    /// </summary>
    public TinyHash() : this(DefaultCharset, DefaultLength) { }

    #endregion
    
    #region Private Members

    private readonly int    _length;
    
    private readonly string _charset;

    #endregion
}
