/*
 * Round-trips a ConditionData through DCIo's persistent storage inside a throwaway temp folder
 * named by GAME_DATA_PATH, checking the file location, the read-back fields and the removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StandInTests
{
	[Fact]
	public void DCIoKeepsPersistentDataInTheGameDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
		// The environment variable is process-wide, which is why test parallelization is disabled
		// for the assembly.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
		try
		{
			ConditionData data = new ConditionData { name = "Taunt", param = new Dictionary<string, string> { { "turn", "2" } } };
			DCIo.instance.writePersistentData("d_9", data);

			// The stored file name is expected to come from toPrivacy, not the raw key.
			Assert.True(File.Exists(Path.Combine(folder, DCIo.instance.toPrivacy("d_9"))));
			ConditionData back = DCIo.instance.readPersistentData<ConditionData>("d_9");
			Assert.Equal("Taunt", back.name);
			Assert.Equal("2", back.param["turn"]);

			DCIo.instance.removePersistentData("d_9");
			Assert.Null(DCIo.instance.readPersistentData<ConditionData>("d_9"));
		}
		finally
		{
			// Clearing the variable keeps later tests from writing into the deleted folder.
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}
}
