using NAudio.Wave;
using System;

/// <summary>
/// Provides max sample reading functionality via the MaximumCalculated event.
/// </summary>
public class SampleAggregator : ISampleProvider
{
    private readonly ISampleProvider source;
    private float maxValue;

    /// <summary>
    /// Fires when the maximum sample value has been calculated.
    /// The value field contains the new maximum value.
    /// </summary>
    public event EventHandler<float> MaximumCalculated;

    /// <summary>
    /// Initialises a new instance of the <see cref="SampleAggregator"/> class.
    /// </summary>
    /// <param name="source">The source to add reading events to.</param>
    public SampleAggregator(ISampleProvider source)
    {
        this.source = source ?? throw new ArgumentNullException(nameof(source));
    }

    /// <summary>
    /// Reads a specified amount of samples from the source sample provider into a sample slice/buffer.
    /// </summary>
    /// <param name="buffer">The sample slice/buffer to read samples into.</param>
    /// <param name="offset">The location within the slice/buffer to start putting samples.</param>
    /// <param name="count">The capacity of the slice/buffer to read into.</param>
    /// <returns>The amount of float sample values read.</returns>
    public int Read(float[] buffer, int offset, int count)
    {
        var read = this.source.Read(buffer, offset, count);
        // Scanning stops at read, since slots past it were not filled by this read.
        for (var n = 0; n < read; n++)
        {
            // Peak is by magnitude: samples -0.8 and 0.5 report 0.8.
            var absolute = Math.Abs(buffer[offset + n]);
            if (absolute > maxValue)
            {
                maxValue = absolute;
            }
        }

        // Fires on every read, even one returning no samples, which reports 0.
        MaximumCalculated?.Invoke(this, maxValue);
        // Resetting here limits each report to this block, so a quiet block after a loud one reads
        // low rather than holding the old peak.
        maxValue = 0;
        return read;
    }

    public WaveFormat WaveFormat { get { return source.WaveFormat; } }
}
