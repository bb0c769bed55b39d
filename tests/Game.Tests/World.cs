using System;
using UnityEngine;
using Xunit;

// The stand-in's world is global, as Unity's is: tests run one at a time, each from a reset world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World
{
    protected World() => Host.Reset();
}
