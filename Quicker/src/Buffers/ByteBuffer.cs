/*
 * Wraps a byte array together with a length fixed when the buffer is created.
 */
using System.Runtime.CompilerServices;

namespace Buffers;

internal class ByteBuffer
{
    public int Length
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public byte[] GetBuffer()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public void SetBuffer(byte[] value)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Clear()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ByteBuffer(int length)
    {
        this.length = length;
    }

    /// <summary>
    /// Assigned only in the constructor and readonly afterward; the constructor accepts any int,
    /// including zero or negatives, without checking.
    /// </summary>
    private readonly int length;

    private int state;

    private byte[] data;
}
