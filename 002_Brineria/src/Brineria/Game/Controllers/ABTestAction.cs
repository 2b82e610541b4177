/*
 * Defines A/B test actions and gathers tests that share a group name into groups whose combined
 * actions can be sorted and executed. Each ABTestData carries a group name and a list of actions.
 * ABTestGroup.Union(groups, tests) folds tests into existing groups with a matching name and
 * creates new groups for the rest, in the order their first test appears. Inside a group, an
 * incoming action is offered to each existing action's Union; an action that absorbs it is moved
 * to the end, otherwise the incoming action is appended. SortActions orders actions by ascending
 * order, and Execute runs them in array order.
 */
using System.Diagnostics;
using BRARIMEX;
using BRARIMEX.Collections;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Brineria.Game.Controllers
{
    /// <summary>
    /// Represents an action that may be applied to change how the game operates.
    /// </summary>
    public abstract class ABTestAction
    {
        /// <summary>
        /// Sort key used by ABTestActionComplarer; lower values come first once a group's actions
        /// are sorted.
        /// </summary>
        public int order;

        /// <summary>
        /// Executes the action on the specified game service, expected to modify the data of the game engine.
        /// </summary>
        /// <param name="gameService"></param>
        public abstract void Execute(GameService gameService);

        /// <summary>
        /// Union another action to this action
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public abstract bool Union(ABTestAction action);

        #region Log Methods
        [Conditional("DEBUG_AB_TEST")]
        protected static void Print(string name)
        {
            string log = "ABTest: " + name;
        }

        [Conditional("DEBUG_AB_TEST")]
        protected static void PrintError(string name)
        {
            string log = "ABTest: " + name;
        }
        #endregion
    }

    /// <summary>
    /// Orders actions by ascending order field; actions with equal order compare as equal.
    /// </summary>
    internal class ABTestActionComplarer : System.Collections.Generic.IComparer<ABTestAction>
    {
        public static ABTestActionComplarer Default = new ABTestActionComplarer();

        public int Compare(ABTestAction x, ABTestAction y)
        {
            return x.order.CompareTo(y.order);
        }
    }

    public class ABTestData
    {
        public string name;
        public string groupName;

        /// <summary>
        /// Actions this test contributes; they seed a new group's list or are merged one by one
        /// into an existing group's list.
        /// </summary>
        public DynamicArray<ABTestAction> actions;
        public System.Collections.Generic.Dictionary<string, string> attributes; 
        public bool inControlGroup;
    }

    public class ABTestGroup
    {
        public string name;
        public DynamicArray<ABTestAction> actions;
        /// <summary>
        /// Every test placed in this group, in the order it was added.
        /// </summary>
        public DynamicArray<ABTestData> tests;

        public ABTestGroup()
        {
            this.actions = new DynamicArray<ABTestAction>();
            this.tests = new DynamicArray<ABTestData>();
        }

        /// <summary>
        /// Starts a group named after the test's group name, seeded with that test and all of its
        /// actions.
        /// </summary>
        public ABTestGroup(ABTestData abTestData) : this()
        {
            name = abTestData.groupName;
            tests.Add(abTestData);
            actions.AddRange(abTestData.actions);
        }

        public void SortActions()
        {
            this.actions.Sort(ABTestActionComplarer.Default);
        }

        /// <summary>
        /// Runs actions in their current array order; call SortActions first if order should decide
        /// the sequence.
        /// </summary>
        public void Execute(GameService active)
        {
            for (int i = 0; i < actions.size; i++)
            {
                var action = actions.array[i];
                action.Execute(active);
            }
        }

        public void Union(ABTestData testData)
        {
            tests.Add(testData);

            for (int i = 0; i < testData.actions.size; i++)
            {
                UnionAction(testData.actions.array[i]);
            }
        }

        /// <summary>
        /// Offers the action to each existing action in turn. The first one whose Union returns
        /// true has absorbed it and is moved to the end of the list; if none accepts it, the action
        /// is appended unchanged.
        /// </summary>
        protected void UnionAction(ABTestAction action)
        {
            for (int i = 0; i < actions.size; i++)
            {
                var test = actions.array[i];
                if (test.Union(action))
                {
                    actions.RemoveAt(i);
                    actions.Add(test);
                    return;
                }
            }

            actions.Add(action);
        }

        /// <summary>
        /// Example: with tests [A(g1), B(g2), C(g1)] and no groups, the buffer is [C, B, A]; A
        /// founds g1 and the merge moves C into it, leaving [B]; the index is clamped to 1 and
        /// decremented to 0, B founds g2, and the emptied buffer ends the loop, giving g1{A, C} and
        /// g2{B}.
        /// </summary>
        public static void Union(DynamicArray<ABTestGroup> groups, DynamicArray<ABTestData> tests)
        {
            var buffer = DynamicArray<object>.Lazy.Get();

            // The buffer holds the tests reversed, so scanning it from the end visits them in
            // their original order.
            for (int i = tests.size - 1; i >= 0; i--)
            {
                buffer.Add(tests.array[i]);
            }

            // Tests whose group already exists are merged first and removed from the buffer.
            MergeGroups(groups, buffer);

            // The last buffer entry is the earliest remaining test; it founds a new group, and the
            // following merge pulls in every remaining test with the same group name.
            for (int i = buffer.size - 1; i >= 0;)
            {
                var data = buffer.array[i] as ABTestData;
                if (data == null)
                    continue;

                var group = new ABTestGroup(data);
                groups.Add(group);

                buffer.RemoveAt(i);
                MergeGroups(groups, buffer);

                if (buffer.size <= 0)
                    break;

                // A merge can remove several entries, so the index is clamped to the shrunken
                // buffer before stepping back to the next entry.
                if (i > buffer.size)
                    i = buffer.size;
                --i;
            }

            DynamicArray<object>.Lazy.Return(ref buffer);
        }

        private static void MergeGroups(DynamicArray<ABTestGroup> groups, DynamicArray<object> buffer)
        {
            if (buffer.size == 0)
                return;

            for (int i = 0; i < groups.size; i++)
            {
                var group = groups.array[i];
                // Walking the buffer backwards keeps RemoveAt from shifting unvisited entries and
                // unions matching tests in their original order.
                for (int t = buffer.size - 1; t >= 0; t--)
                {
                    var test = buffer.array[t] as ABTestData;
                    if (test == null)
                        continue;

                    if (!string.Equals(group.name, test.groupName))
                        continue;

                    group.Union(test);
                    buffer.RemoveAt(t);
                }
            }
        }
    }
}
