using System;
using Peppermint.DataBinding;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene, with no binding sources, at time 0.</summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        PlayerLoop.Reset();
        BindingHelper.Sources.Clear();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
    }
}
