using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgressTests
{
    private static Transform Part(Transform container, string name, string tag, Vector3 position)
    {
        var pair = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            pair[i] = new GameObject(name).transform;
            pair[i].SetParent(container);
            pair[i].localPosition = new Vector3(i == 0 ? -position.x : position.x, position.y, position.z);
            new GameObject(name) { tag = tag }.transform.SetParent(pair[i], false);
        }
        return pair[0];
    }

    [Fact]
    public void SavesACreatureToPlayerPrefsAndLoadsItBack()
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Progress.id = 2;
        var skeleton = Enumerable.Range(0, 9).Select(i => new GameObject("Bone" + i).transform).ToArray();
        skeleton[3].localScale = new Vector3(1.3f, 1, 1.3f);
        Progress.SetBodyShape(skeleton);
        Progress.abilities = new[] { new Progress.Ability("Running", 2), new Progress.Ability("Claw", 1) };
        Progress.passiveAbility = new Progress.Ability("Swimming", 1);
        Progress.SaveAbilities();
        var container = new GameObject("Improvements").transform;
        var hand = Part(container, "Hand", "Untagged", new Vector3(0.5f, 1, 0));
        hand.GetChild(0).gameObject.AddComponent<Hand>().child = hand;
        Part(container, "Normal", "Leg", new Vector3(0.3f, -1, 0.2f));

        Assert.True(Progress.SetImprovements(container));
        Progress.bodyShape = new float[9];
        Progress.abilities = new Progress.Ability[0];
        Progress.improvementInfos = new Progress.ImprovementInfo[0];
        Progress.Load();

        Assert.Equal(1.3f, Progress.bodyShape[3]);
        Assert.Equal(new[] { "Running:2", "Claw:1" }, Progress.abilities.Select(a => a.name + ":" + a.level));
        Assert.Equal("Swimming", Progress.passiveAbility.name);
        Assert.Equal(1, Progress.passiveAbility.level);
        Assert.Equal(new[] { "Normal", "Hand" }, Progress.improvementInfos.Select(i => i.name));
        var leg = Progress.improvementInfos[0];
        Assert.Equal((0.3f, -1f, 0.2f, true, false), (leg.posX, leg.posY, leg.posZ, leg.copy, leg.hand));
        Assert.True(Progress.improvementInfos[1].hand);
    }
}
