/*
 * Six float samples go through a buffered NAudio source into SampleAggregator, and the test checks
 * that each three-sample Read raises one MaximumCalculated with that block's peak magnitude.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Mob.Tests;

public class SampleAggregatorTests
{
    // The meter's level is the peak magnitude of each block read, not held across blocks.
    [Fact]
    public void ReportsThePeakOfEachBlockByMagnitude()
    {
        var source = new BufferedWaveProvider(WaveFormat.CreateIeeeFloatWaveFormat(44100, 1));
        var samples = new float[] { 0.2f, -0.8f, 0.5f, 0.1f, 0.1f, -0.1f };
        // Each 32-bit float takes four bytes, so six samples need 24.
        var bytes = new byte[samples.Length * 4];
        Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
        source.AddSamples(bytes, 0, bytes.Length);
        source.ReadFully = false;

        var aggregator = new SampleAggregator(new WaveToSampleProvider(source));
        var levels = new List<float>();
        aggregator.MaximumCalculated += (s, level) => levels.Add(level);

        var buffer = new float[3];
        aggregator.Read(buffer, 0, 3);
        aggregator.Read(buffer, 0, 3);

        // The first block {0.2, -0.8, 0.5} peaks at |-0.8| = 0.8. The second block {0.1, 0.1,
        // -0.1} gives 0.1, not the earlier 0.8.
        Assert.Equal(new[] { 0.8f, 0.1f }, levels);
    }
}
