/*
 * Prints which types, methods and constructors of the assembly that defines StrictAttribute carry
 * StrictAttribute or ReadableAttribute, with one line for each attribute found.
 */
using System;
using System.Diagnostics.Effects;
using System.Reflection;

namespace ContractsExample
{
    /// <summary>
    /// Loads the contracts assembly and prints each contract type and member that carries an effect, one per line.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Only members declared on the type itself, of any access, instance or static, so
        /// inherited members are not listed again under derived types.
        /// </summary>
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static void Main(string[] args)
        {
            Assembly contracts = typeof(StrictAttribute).Assembly;
            foreach (Type type in contracts.GetTypes())
            {
                Print(type, type.FullName);
                foreach (MemberInfo member in type.GetMembers(Declared))
                {
                    // Only methods and constructors are checked. Fields, properties, events and
                    // nested types are skipped here.
                    if (member is MethodBase)
                        Print(member, type.FullName + "::" + member);
                }
            }
        }

        static void Print(MemberInfo member, string name)
        {
            // The false argument ignores inherited attributes. A member with both attributes
            // prints two lines.
            if (member.IsDefined(typeof(StrictAttribute), false))
                Console.WriteLine("Strict   " + name);
            if (member.IsDefined(typeof(ReadableAttribute), false))
                Console.WriteLine("Readable " + name);
        }
    }
}
