// Stand-in for the ad service: it shows no ad and keeps the sequence numbers asked for, for the
// host to show.
using System.Collections.Generic;

public class AdManager
{
    public static readonly AdManager Instance = new AdManager();

    public readonly List<int> sequences = new List<int>();

    public void ShowSequence(int sequence) => sequences.Add(sequence);
}
