/*
 * Unit tests for the collection helpers and a state machine, each driving its subject through
 * ordinary and edge inputs. They pin down that DuplicateChecker is case-sensitive and accepts
 * empty or null without storing it. They also show that SerializeFile keeps its last good records
 * when a read fails, that CloneableDictionary clones each value, and the order in which
 * StateMachine runs its enter, execute and exit callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Seal.Collection;
using Seal.Collections;
using Seal.DesignPattern;
using Xunit;

namespace Seal.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void DuplicateChecker_RefusesRepeatAndAcceptsEmptyWithoutStoring()
        {
            var checker = new DuplicateChecker();
            Assert.True(checker.Add("a"));
            Assert.False(checker.Add("a"));
            // Case matters, so "A" is new even after "a".
            Assert.True(checker.Add("A"));
            Assert.True(checker.Add(""));
            Assert.True(checker.Add(null));
            // Empty and null are accepted by Add but never stored, so Exists reports false for
            // them.
            Assert.False(checker.Exists(""));
            Assert.True(checker.Exists("A"));
        }

        [DataContract]
        public class Record
        {
            [DataMember] public string Name;
            [DataMember] public int Count;
        }

        [Fact]
        public void SerializeFile_RoundTripsRecordsAndReportsCorruptFile()
        {
            var file = Path.GetTempFileName();
            var store = new SerializeFile<Record>(file);
            Assert.True(store.Write(new List<Record> { new Record { Name = "a", Count = 1 }, new Record { Name = "b", Count = 2 } }));

            var loaded = new SerializeFile<Record>(file);
            Assert.True(loaded.Read());
            Assert.Equal(new[] { "a", "b" }, Array.ConvertAll(loaded.Records, r => r.Name));
            Assert.Equal(2, loaded.Records[1].Count);

            // A malformed file makes Read fail with a message, while Records still holds the two
            // entries from the earlier successful read.
            File.WriteAllText(file, "<ArrayOfRecord><broken");
            Assert.False(loaded.Read());
            Assert.NotEmpty(loaded.ErrorMessage);
            Assert.Equal(2, loaded.Records.Length);

            var missing = new SerializeFile<Record>(file + ".none");
            Assert.False(missing.Read());
            Assert.NotEmpty(missing.ErrorMessage);
        }

        class Box : ICloneable
        {
            public int Value;
            public object Clone() { return new Box { Value = Value }; }
        }

        [Fact]
        public void CloneableDictionary_CopiesEachValue()
        {
            var dict = new CloneableDictionary<string, Box> { { "x", new Box { Value = 1 } } };
            var copy = dict.Clone();
            Assert.NotSame(dict["x"], copy["x"]);
            copy["x"].Value = 2;
            Assert.Equal(1, dict["x"].Value);
        }

        [Fact]
        public void StateMachine_SwitchesStatesAndDropsUnknownKey()
        {
            var log = new List<string>();
            var machine = new StateMachine<int>();
            machine.Add(1, () => log.Add("enter1"), () => log.Add("run1"), () => log.Add("exit1"));
            // State 2 has no execute callback, so Execute in state 2 logs nothing, and "exit1" is
            // logged before "enter2" when switching.
            machine.Add(2, () => log.Add("enter2"), null, () => log.Add("exit2"));

            machine.SetState(1);
            machine.Execute();
            machine.SetState(2);
            machine.Execute();
            Assert.Equal(new[] { "enter1", "run1", "exit1", "enter2" }, log);

            // Switching to a key that was never added runs the current state's exit and leaves the
            // machine disabled, so the later Execute and Exit add nothing and the log stays at
            // five entries.
            machine.SetState(3);
            Assert.Equal("exit2", log[log.Count - 1]);
            Assert.False(machine.isEnable());
            machine.Execute();
            machine.Exit();
            Assert.Equal(5, log.Count);
        }
    }
}
