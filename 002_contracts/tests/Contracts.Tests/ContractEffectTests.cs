/*
 * Reads the effect attributes off contract types and members by reflection. Strict contracts must
 * carry Strict and not Readable, and query members the reverse. A contract method's body must
 * throw instead of running.
 */
using System;
using System.Diagnostics.Effects;
using System.Reflection;
using Xunit;

namespace ContractsTests
{
    public class ContractEffectTests
    {
        /// <summary>
        /// inherit is false, so only an attribute declared on the member itself counts. Each
        /// failure message names the member and the attribute.
        /// </summary>
        static void AssertEffect(MemberInfo member, Type effect, Type other)
        {
            Assert.True(member.IsDefined(effect, false), member + " lacks " + effect.Name);
            Assert.False(member.IsDefined(other, false), member + " carries " + other.Name);
        }

        [Fact]
        public void StrictContractsCarryStrictOnly()
        {
            Type file = typeof(Contracts.System.IO.File);
            Type thread = typeof(Contracts.System.Threading.Thread);
            Type writer = typeof(Contracts.System.IO.StreamWriter);

            AssertEffect(file, typeof(StrictAttribute), typeof(ReadableAttribute));
            AssertEffect(thread.GetMethod("Sleep", new Type[] { typeof(int) }), typeof(StrictAttribute), typeof(ReadableAttribute));
            AssertEffect(writer.GetConstructor(new Type[] { typeof(string) }), typeof(StrictAttribute), typeof(ReadableAttribute));
        }

        [Fact]
        public void QueryMembersCarryReadableOnly()
        {
            // These are open generic types, so methods are looked up without type arguments, and
            // the indexer's getter is reached through property Item.
            Type dictionary = typeof(Contracts.System.Collections.Generic.Dictionary<,>);
            Type list = typeof(Contracts.System.Collections.Generic.List<>);
            Type queue = typeof(Contracts.System.Collections.Generic.Queue<>);

            AssertEffect(dictionary.GetMethod("ContainsKey"), typeof(ReadableAttribute), typeof(StrictAttribute));
            AssertEffect(list.GetMethod("Contains"), typeof(ReadableAttribute), typeof(StrictAttribute));
            AssertEffect(list.GetProperty("Item").GetGetMethod(), typeof(ReadableAttribute), typeof(StrictAttribute));
            AssertEffect(queue.GetMethod("Peek"), typeof(ReadableAttribute), typeof(StrictAttribute));
        }

        [Fact]
        public void ContractBodyNeverRuns()
        {
            Exception e = Assert.ThrowsAny<Exception>(delegate { Contracts.System.Threading.Thread.Sleep(0); });
            // The exception type is checked by its full name as a string.
            Assert.Equal("Contracts.DoNotCallContractMethodException", e.GetType().FullName);
        }
    }
}
