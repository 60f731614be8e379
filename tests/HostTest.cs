using System.Collections.Generic;
using Fungus;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a cleared scene.</summary>
public abstract class HostTest
{
    protected HostTest()
    {
        Host.Reset();
        Interactable.InteractingAllowed = true;
    }

    /// <summary>A new object with one component set up, activated.</summary>
    protected static T Make<T>(string name, params object[] fields) where T : Component
    {
        GameObject go = Host.Build(name);
        T component = Host.Add<T>(go, fields);
        go.SetActive(true);
        return component;
    }

    protected static AudioClip Clip(string name) => AudioClip.Create(name, 10, 1, 10, false);

    /// <summary>A Fungus block whose commands write its name to the log.</summary>
    protected static BlockReference Block(List<string> log, string name)
    {
        Block block = Make<Block>(name);
        block.CommandList.AddListener(() => log.Add(name));
        return new BlockReference { block = block };
    }
}
