// Stand-in for the Fungus story add-on: a flowchart holds named blocks, each an ordered list of
// commands on the flowchart's object, and integer and string variables. A block runs its commands
// in order, each going on when it calls Continue. A false condition skips to the next else-if or
// End of its chain; an else-if reached after a taken branch skips to the End.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fungus
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CommandInfoAttribute : Attribute
    {
        public CommandInfoAttribute(string category, string commandName, string helpText) { }
    }

    public abstract class Command : MonoBehaviour
    {
        public Block ParentBlock { get; internal set; }
        internal int index;

        public virtual void OnEnter() => Continue();

        public void Continue() => ParentBlock.Run(index + 1);

        public virtual string GetSummary() => "";

        public virtual Color GetButtonColor() => Color.white;

        public virtual bool CloseBlock() => false;
    }

    public class End : Command { }

    public abstract class Condition : Command
    {
        protected internal virtual bool IsElseIf => false;

        protected abstract bool HasNeededProperties();

        protected abstract bool EvaluateCondition();

        public override void OnEnter()
        {
            if (IsElseIf && !ParentBlock.skipped)
                ParentBlock.Run(ParentBlock.EndOfChain(index, true) + 1);
            else if (!HasNeededProperties() || EvaluateCondition())
                Continue();
            else
                ParentBlock.Skip(index);
        }
    }

    public class Block : MonoBehaviour
    {
        public string BlockName = "";
        public List<Command> CommandList = new List<Command>();
        internal bool skipped;

        internal void Run(int index, bool bySkip = false)
        {
            if (index >= CommandList.Count) return;
            var command = CommandList[index];
            command.ParentBlock = this;
            command.index = index;
            skipped = bySkip;
            command.OnEnter();
        }

        /// <summary>After a false condition: into the chain's next else-if, else past its End.</summary>
        internal void Skip(int from)
        {
            var next = EndOfChain(from, false);
            var elseIf = next < CommandList.Count && CommandList[next] is Condition condition && condition.IsElseIf;
            Run(elseIf ? next : next + 1, elseIf);
        }

        /// <summary>The chain's next else-if (unless toEnd) or its End, at the same depth.</summary>
        internal int EndOfChain(int from, bool toEnd)
        {
            var depth = 0;
            for (var i = from + 1; i < CommandList.Count; i++)
            {
                var command = CommandList[i];
                if (command is End)
                {
                    if (depth == 0) return i;
                    depth--;
                }
                else if (command is Condition condition)
                {
                    if (!condition.IsElseIf) depth++;
                    else if (depth == 0 && !toEnd) return i;
                }
            }
            return CommandList.Count;
        }
    }

    public class Flowchart : MonoBehaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public void ExecuteBlock(string blockName) =>
            GetComponents<Block>().First(b => b.BlockName == blockName).Run(0);

        public void SetIntegerVariable(string key, int value) => integers[key] = value;
        public int GetIntegerVariable(string key) => integers.TryGetValue(key, out var v) ? v : 0;
        public void SetStringVariable(string key, string value) => strings[key] = value;
        public string GetStringVariable(string key) => strings.TryGetValue(key, out var v) ? v : "";
    }
}
