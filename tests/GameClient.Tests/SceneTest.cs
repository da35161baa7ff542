using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene holding only the connection to the game-server stand-in,
/// with no binding sources, at time 0.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        PlayerLoop.Reset();
        BindingHelper.Sources.Clear();
        GameServer.Reset();
        new GameObject("NetworkFactory").AddComponent<NetworkFactory>();
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
    }

    /// <summary>Key/value pairs as event parameters: D(1, "a", 2, 5).</summary>
    protected static Dictionary<byte, object> D(params object[] pairs)
    {
        var parameters = new Dictionary<byte, object>();
        for (int i = 0; i < pairs.Length; i += 2) parameters[Convert.ToByte(pairs[i])] = pairs[i + 1];
        return parameters;
    }

    /// <summary>The game server pushes a sub-event; one frame delivers it.</summary>
    protected static void Push(SubEventCode code, Dictionary<byte, object> parameters = null)
    {
        parameters ??= new Dictionary<byte, object>();
        parameters[0] = code;
        GameServer.Push((byte)EventCode.SubEvent, parameters);
        PlayerLoop.RunFrame();
    }

    /// <summary>The operations the game server received: code and arguments.</summary>
    protected static List<(OperationEventCode Code, object[] Args)> Ops =>
        GameServer.Operations.Select(p => ((OperationEventCode)p[0], p.Where(k => k.Key > 0).OrderBy(k => k.Key).Select(k => k.Value).ToArray())).ToList();

    protected static void AssertLastOp(OperationEventCode code, params object[] args)
    {
        Assert.NotEmpty(GameServer.Operations);
        Assert.Equal(code, Ops.Last().Code);
        Assert.Equal(args, Ops.Last().Args);
    }
}
