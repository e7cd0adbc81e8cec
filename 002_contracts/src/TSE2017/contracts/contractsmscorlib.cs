/*
 * Declares empty abstract classes inside the Contracts namespace, plus a few abstract or throwing
 * members. Their names and namespaces follow System, System.IO, System.Net, System.Collections and
 * other framework namespaces, and each carries StrictAttribute or ReadableAttribute. Because
 * everything is nested inside Contracts, these types live under Contracts.System and sit beside
 * the framework types instead of replacing them. Only three members have bodies: the StreamWriter
 * constructor and the two Thread.Sleep overloads. Each of those bodies throws
 * DoNotCallContractMethodException, so the declarations can be compiled against and inspected
 * through their attributes but not run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Effects;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Linq;
using Contracts.System.ServiceModel.System.ServiceModel;

namespace Contracts
{
    /// <summary>
    /// This exception is thrown by every member body in this file that has one, so reaching any
    /// such member at run time fails at once. Because it is declared in Contracts and not
    /// Contracts.System, its base resolves through the top-level using directives rather than to
    /// the empty Exception class declared further down.
    /// </summary>
    class DoNotCallContractMethodException : Exception
    {
        /// <summary>
        /// The constructor takes no arguments and passes no custom message, so the exception type
        /// and the stack trace are the only clues to which member was called.
        /// </summary>
        public DoNotCallContractMethodException(){ }
    }
    
namespace System
{
    namespace IO
    {
        /// <summary>
        /// The enclosing namespaces make the full name Contracts.System.IO.Directory. With an empty
        /// body, the attribute is the only information the type carries.
        /// </summary>
        [StrictAttribute]
        public abstract class Directory
        {
    
        }
        [StrictAttribute]
        public abstract class File
        {
    
        }
        [StrictAttribute]
        public abstract class DirectoryInfo
        {
    
        }
        [StrictAttribute]
        public abstract class FileInfo
        {
    
        }
        [StrictAttribute]
        public abstract class FileSystemInfo
        {
    
        }
        [StrictAttribute]
        public abstract class DriveInfo
        {
    
        }
        
        /// <summary>
        /// The reader and writer types in this block, like the other IO types, are public abstract
        /// classes with no members. Code can name them in signatures but can never create them
        /// directly.
        /// </summary>
        [StrictAttribute]
        public abstract class BinaryReader
        {
    
        }

        [StrictAttribute]
        public abstract class BinaryWriter
        {
    
        }
        
        [StrictAttribute]
        public abstract class StringReader
        {
    
        }
        [StrictAttribute]
        public abstract class StringWriter
        {
    
        }
        [StrictAttribute]
        public abstract class StreamReader
        {
    
        }
        [StrictAttribute]
        public abstract class StreamWriter
        {
            /// <summary>
            /// Since StreamWriter is abstract, this constructor can only be reached through a
            /// derived class's constructor chain. The filename parameter is never read, because the
            /// body throws before anything else runs.
            /// </summary>
            [StrictAttribute]
            public StreamWriter(string filename)
            {
                throw new DoNotCallContractMethodException();
            }
        }
        [StrictAttribute]
        public abstract class TextReader
        {
    
        }
        [StrictAttribute]
        public abstract class TextWriter
        {
    
        }
    
        [StrictAttribute]
        public abstract class Stream
        {
    
        }
    
        [StrictAttribute]
        public abstract class BufferedStream
        {
    
        }
        [StrictAttribute]
        public abstract class FileStream
        {
    
        }
        [StrictAttribute]
        public abstract class MemoryStream
        {
    
        }
        [StrictAttribute]
        public abstract class UnmanagedMemoryStream
        {
    
        }

        [StrictAttribute]
        public abstract class Path
        {
    
        }
        
        
        
        /// <summary>
        /// The exception-named classes in this block do not derive from any exception type. They
        /// are plain abstract classes, so a throw or catch clause cannot use them.
        /// </summary>
        [StrictAttribute]
        public abstract class DirectoryNotFoundException
        {
    
        }
    
        [StrictAttribute]
        public abstract class DriveNotFoundException
        {
    
        }
        [StrictAttribute]
        public abstract class EndOfStreamException
        {
    
        }
    
        [StrictAttribute]
        public abstract class FileLoadException
        {
    
        }
        [StrictAttribute]
        public abstract class FileNotFoundException
        {
    
        }
    
        [StrictAttribute]
        public abstract class IOException
        {
    
        }
    
        [StrictAttribute]
        public abstract class PathTooLongException
        {
    
        }
    }


    namespace Net
    {
        /// <summary>
        /// The types under Net are internal, unlike the public IO types, so code outside this
        /// assembly cannot see them.
        /// </summary>
        [StrictAttribute]    
        internal abstract class Dns
        {
    
        }
    
        
        
        [StrictAttribute]
        internal abstract class FileWebRequest
        {
    
        }
    
        [StrictAttribute]
        internal abstract class FileWebResponse
        {
    
        }       
        
        [StrictAttribute] 
        internal abstract class FtpWebRequest
        {
    
        }
    
        [StrictAttribute]
        internal abstract class FtpWebResponse
        {
    
        }
    
        
    
        [StrictAttribute]
        internal abstract class WebRequest
        {
    
        }
    
        [StrictAttribute]
        internal abstract class WebRequestMethods
        {
    
        }
    
        [StrictAttribute]
        internal abstract class WebResponse
        {
    
        }
    
    }
    
    
    
    
namespace ServiceModel
{
    
        /// <summary>
        /// This ServiceModel block merges with the second ServiceModel block below into a single
        /// Contracts.System.ServiceModel namespace, and every class declared in either block is
        /// internal.
        /// </summary>
        [StrictAttribute]   
        internal abstract class NetTcpBinding
        {
    
        }
    
        [StrictAttribute]
        internal abstract class NetPeerTcpBinding
        {
    
        }
    
        [StrictAttribute]
        internal abstract class NetTcpSecurity
        {
    
        }
    
    }
    
    namespace Xml
    {    
        /// <summary>
        /// The Xml types are internal and have no members, so code can reach them only by name from
        /// within this assembly.
        /// </summary>
        [StrictAttribute]
        internal abstract class XmlAttribute
        {
    
        }
    
        [StrictAttribute]
        internal abstract class XmlDocument
        {
    
        }
    
        [StrictAttribute]
        internal abstract class XmlElement
        {
    
        }
    
        [StrictAttribute]
        internal abstract class XmlNamespaceManager
        {
    
        }
    
        [StrictAttribute]
        internal abstract class XmlNode
        {
    
        }
    
        [StrictAttribute]
        internal abstract class XmlTextWriter
        {
    
        }

    
    }
}

namespace System
{

        namespace Diagnostics
        {
            /// <summary>
            /// This second System block merges with the first, so these Diagnostics and Collections
            /// types join the same Contracts.System namespace tree.
            /// </summary>
            [StrictAttribute]
            public abstract class Stopwatch
            {
            }
            [StrictAttribute]
            public abstract class Debug
            {
            }
        }
        namespace Collections
        {
            /// <summary>
            /// The non-generic collection classes here have no members at all. The generic ones
            /// below declare only members marked ReadableAttribute.
            /// </summary>
            [StrictAttribute]
            public abstract class Stack
            {
                
            }
            
            [StrictAttribute]
            public abstract class Hashtable
            {
                
            }
            
            [StrictAttribute]
            public abstract class ArrayList
            {
                
            }
            
            [StrictAttribute]
            public abstract class SortedList
            {
                
            }
            namespace Generic
            {
                [StrictAttribute]
                public abstract class KeyValuePair<T1,T2>
                {
                    
                }
                
                /// <summary>
                /// The only members declared are the two lookups tagged ReadableAttribute. Both are
                /// abstract, so any derived class must supply their bodies.
                /// </summary>
                [StrictAttribute]
                public abstract class Dictionary<T1,T2>
                {
                    [ReadableAttribute]
                    public abstract bool ContainsKey(T1 value);
                    [ReadableAttribute]
                    public abstract bool ContainsValue(T2 value);
                    
                    /// <summary>
                    /// These nested classes are named Dictionary&lt;T1,T2&gt;.ValueCollection and
                    /// Dictionary&lt;T1,T2&gt;.KeyCollection, and each closed Dictionary type gets
                    /// its own pair of them.
                    /// </summary>
                    [StrictAttribute]
                    public abstract class ValueCollection
                    {
                        
                    }
                    
                    [StrictAttribute]
                    public abstract class KeyCollection
                    {
                        
                    }
                    
                }
                
                /// <summary>
                /// List&lt;T&gt; exposes only a membership test and a read-only indexer, both
                /// tagged ReadableAttribute.
                /// </summary>
                [StrictAttribute]
                public abstract class List<T>
                {
                    [ReadableAttribute]
                    public abstract bool Contains(T value);
                    
                    /// <summary>
                    /// ReadableAttribute sits on the get accessor, not on the indexer as a whole,
                    /// and the indexer has no setter.
                    /// </summary>
                    public abstract int this[int index]{ [ReadableAttribute] get; }
                    
                }
                
                [StrictAttribute]
                public abstract class Queue<T>
                {
                    /// <summary>
                    /// The Queue&lt;T&gt; and Stack&lt;T&gt; members below follow one pattern: a
                    /// Contains test and a Peek that returns T, each abstract and tagged
                    /// ReadableAttribute.
                    /// </summary>
                    [ReadableAttribute]
                    public abstract bool Contains(T value);
                    [ReadableAttribute]
                    public abstract T Peek();
                }
                
                
                /// <summary>
                /// This class can share the name SortedList with the non-generic class above
                /// because C# tells types apart by their number of type parameters. Stack&lt;T&gt;
                /// and the non-generic Stack coexist the same way.
                /// </summary>
                [StrictAttribute]
                public abstract class SortedList<TKey,TValue>
                {
                    [ReadableAttribute]
                    public abstract bool ContainsKey(TKey value);
                    [ReadableAttribute]
                    public abstract bool ContainsValue(TValue value);
                }
                
                [StrictAttribute]
                public abstract class SortedDictionary<TKey,TValue>
                {
                    [ReadableAttribute]
                    public abstract bool ContainsKey(TKey value);
                    [ReadableAttribute]
                    public abstract bool ContainsValue(TValue value);
                }
                
                [StrictAttribute]
                public abstract class Stack<T>
                {
                    [ReadableAttribute]
                    public abstract bool Contains(T value);
                    [ReadableAttribute]
                    public abstract T Peek();
                }
                 
                 [StrictAttribute]
                public abstract class LinkedListNode<T1>
                {
                    
                }
                 [StrictAttribute]
                public abstract class LinkedList<T1>
                {
                    
                }
            }
            
            
        }


       namespace Threading
       {
           /// <summary>
           /// Unlike its neighbours, Thread itself has no StrictAttribute, and only its two Sleep
           /// overloads are tagged.
           /// </summary>
           public abstract class Thread
           {
               /// <summary>
               /// Both Sleep overloads are static, so a caller can reach them without an instance
               /// even though the class is abstract. They differ only in parameter type, and both
               /// throw.
               /// </summary>
               [StrictAttribute]
               public static void Sleep(int millisecondsTimeout)
               {
                   throw new DoNotCallContractMethodException();
               }
               
               [StrictAttribute]
               public static void Sleep(TimeSpan timeout)
               {
                   throw new DoNotCallContractMethodException();
               }
               
           }
       }
namespace Linq
{
    /// <summary>
    /// Enumerable has no members here, so calling LINQ extension methods in this file still goes
    /// through the framework class brought in by the using System.Linq directive.
    /// </summary>
    [StrictAttribute]
    public abstract class Enumerable
    {
        
    }

}
    /// <summary>
    /// Inside the Contracts.System namespace, the simple name Exception binds to this empty class
    /// instead of the framework exception type.
    /// </summary>
    [StrictAttribute]
    public abstract class Exception
    {
    
    }
    [StrictAttribute]
    public abstract class ArgumentException
    {

    }
    [StrictAttribute]
    public abstract class ArgumentNullException
    {
        
    }
    /// <summary>
    /// Console is not abstract, so unlike most types in this file it gets an implicit public
    /// parameterless constructor and can be created.
    /// </summary>
    [StrictAttribute]
    public class Console
    {
        
    }

    [StrictAttribute]
    public abstract class Activator
    {
        
    }

    [StrictAttribute]
    public abstract class Environment
    {
        
    }
    /// <summary>
    /// Declaring Object here does not change the base of any class in this file. Classes without an
    /// explicit base still derive implicitly from the language's object type.
    /// </summary>
    [StrictAttribute]
    public abstract class Object
    {
    
    }
    [StrictAttribute]
    public abstract class Convert
    {

    }

    namespace Reflection{
        /// <summary>
        /// The Reflection types, like most classes in this file, are public abstract classes with
        /// no members.
        /// </summary>
        [StrictAttribute]
        public abstract class FieldInfo{
        
        }
        [StrictAttribute]
        public abstract class MemberInfo{

        }
    }

    namespace ServiceModel
    {
        namespace System.ServiceModel
        {
            /// <summary>
            /// Nesting System.ServiceModel inside ServiceModel gives the full name
            /// Contracts.System.ServiceModel.System.ServiceModel, which is the namespace the using
            /// directive at the top of the file imports.
            /// </summary>
            [StrictAttribute]
            internal abstract class EndpointAddress
            {

            }

            [StrictAttribute]
            internal abstract class EndpointAddressBuilder
            {
                
            }

            [StrictAttribute]
            internal abstract class EndpointAddress10
            {
                
            }

            [StrictAttribute]
            internal abstract class EndpointAddressAugust2004
            {
                
            }
        }
        


        /// <summary>
        /// The binding and security classes in this block join the same
        /// Contracts.System.ServiceModel namespace as the NetTcp types declared earlier.
        /// </summary>
        [StrictAttribute]   
        internal abstract class BasicHttpBinding
        {
            
        }
        
        [StrictAttribute]
        internal abstract class WSHttpBinding
        {
            
        }
        
        [StrictAttribute]
        internal abstract class DualWSHttpBinding
        {
            
        }
        
        [StrictAttribute]
        internal abstract class WS2007FederationHttpBinding
        {
            
        }        
        
        [StrictAttribute]
        internal abstract class NetNamedPipeBinding
        {
            
        }
        
        [StrictAttribute]
        internal abstract class NetNamedPipeSecurity
        {
            
        }
        
        [StrictAttribute]
        internal abstract class MsmqBindingBase
        {
            
        }
        
        [StrictAttribute]
        internal abstract class NetMsmqBinding
        {
            
        }
        
        [StrictAttribute]
        internal abstract class NetMsmqSecurity
        {
            
        }          
    }
    
    namespace Drawing
    {
        /// <summary>
        /// The Drawing types are public, and Imaging below nests one level deeper as
        /// Contracts.System.Drawing.Imaging.
        /// </summary>
        [StrictAttribute]
        public abstract class Bitmap
        {
        }
        [StrictAttribute]      
        public abstract class Graphics
        {
        }
        [StrictAttribute]      
        public abstract class Image
        {
        }        
        namespace Imaging
        {
            [StrictAttribute]        
            public abstract class EncoderParameter
            {
            }
            [StrictAttribute]      
            public abstract class EncoderParameters
            {
            }
            [StrictAttribute]      
            public abstract class ImageCodecInfo
            {
            }
        }
    }    
    
    namespace Text
    {   
        /// <summary>
        /// StringBuilder is internal, so code outside this assembly cannot name
        /// Contracts.System.Text.StringBuilder.
        /// </summary>
        [StrictAttribute]
        internal abstract class StringBuilder
        {
    
        }
    }

    /// <summary>
    /// Inside Contracts.System, the simple names Math, Double, Decimal and Int32 refer to these
    /// internal classes. The keywords double, decimal and int still mean the framework types
    /// because they are language aliases.
    /// </summary>
    [StrictAttribute]
    internal abstract class Math
    {
        
    }
    [StrictAttribute]
    internal abstract class Double
    {

    }
    
    [StrictAttribute]     
    internal abstract class Decimal
    {

    }

    [StrictAttribute]
    internal abstract class Int32
    {

    }
    [StrictAttribute]
    internal abstract class Uri
    {
        
    }

    [StrictAttribute]
    internal abstract class Random
    {
        
    }
    /// <summary>
    /// DateTime is public while the value-type names around it are internal, so assemblies that
    /// reference this one can see it.
    /// </summary>
    [StrictAttribute]
    public abstract class DateTime
    {
        
    }
    /// <summary>
    /// For the same reason as the numeric types, the keyword string, as used in the StreamWriter
    /// constructor, still means the framework string and not this class.
    /// </summary>
    [StrictAttribute]
      internal abstract class String
      {      
      }
     /// <summary>
     /// Type closes the Contracts.System declarations and, like the rest, is an abstract class
     /// tagged StrictAttribute with no members.
     /// </summary>
     [StrictAttribute]
    public abstract class Type
    {}
}
}
