using System.Security.Cryptography;
namespace Ixnezo.Application.rennovia.Common.Business.Helpers.Generators;


public interface IIdGenerator<TValue>
{
    TValue NewId();
}

public class TinyHash : IIdGenerator<string>
{
    public const string DefaultCharset = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    public const int DefaultLength = 5;

    private readonly int _length;
    private readonly string _charset;

    public TinyHash(string charset, int length)
    {
        if (string.IsNullOrEmpty(charset))
        {
            throw new ArgumentNullException(nameof(charset));
        }
        if (length < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(length));
        }
        _charset = charset;
        _length = length;
    }

    public TinyHash(int length) : this(DefaultCharset, length) { }

    public TinyHash() : this(DefaultCharset, DefaultLength) { }

    // Returns a random string of the configured length
    public string NewId()
    {
        var result = new char[_length];
        using var rng = RandomNumberGenerator.Create();
        var charsetLength = _charset.Length;

        // Calculate a threshold to eliminate modulo bias
        // The max value that's evenly divisible by charsetLength
        var threshold = uint.MaxValue / (uint)charsetLength * (uint)charsetLength;

        var buffer = new byte[4];

        for (int i = 0; i < result.Length; i++)
        {
            uint randomValue;

            // Keep generating until we get a value within our unbiased range
            do
            {
                rng.GetBytes(buffer);
                // Byte order does not matter here, because the four bytes are random.
                randomValue = BitConverter.ToUInt32(buffer, 0);
            } while (randomValue >= threshold);

            // Now safe to use modulo with equal distribution
            var index = (int)(randomValue % (uint)charsetLength);
            result[i] = _charset[index];
        }

        return new string(result);
    }
}
