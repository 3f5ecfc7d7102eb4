/*
 * Reads a class file's bytes in one forward pass, with a position cursor that every helper
 * advances by ref, so the reads must happen in the order the format lays them out. The constant
 * pool keeps only Utf8 strings and the name index of each Class entry, and skips all other entries
 * by their fixed sizes. After the class header, it reads the interfaces, the fields, the methods
 * (through ReadMethod) and the InnerClasses entries about this class. ReadMethod builds one
 * variable per descriptor parameter. It names each from MethodParameters, then fills names that
 * are still missing from LocalVariableTable.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;
using RENSAREN.CLSJVM.RefResolution;

namespace RENSAREN.CLSJVM.LookingGlass
{
    /// <summary>
    /// Reads a class file, as the JVM specification lays it out, into a ClassModel.
    /// </summary>
    public class ModelFileIO
    {
        #region Constructors

        /// <summary>
        /// The constructor is private, so callers get the reader only through Instance.
        /// </summary>
        private ModelFileIO()
        {
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Reads the content of one class file.
        /// </summary>
        /// <exception cref="FormatException">Thrown when the content is no class file</exception>
        public ClassModel LoadFrom(byte[] content)
        {
            ClassModel result = new ClassModel();
            int position = 0;

            // The first four bytes must be the class file magic number.
            if (ReadU4(content, ref position) != 0xCAFEBABE)
            {
                throw new FormatException("The content is not a class file.");
            }
            // Skips minor_version and major_version, two u2 values.
            position += 4;

            // constant_pool_count is one more than the number of entries, and index 0 is unused.
            // The arrays are indexed by pool index, so slots that are unused or hold other kinds
            // of entry stay null or 0.
            int poolCount = ReadU2(content, ref position);
            string[] utf8 = new string[poolCount];
            int[] classNames = new int[poolCount];
            for (int i = 1; i < poolCount; i++)
            {
                byte tag = content[position++];
                switch (tag)
                {
                    case 1:
                        int length = ReadU2(content, ref position);
                        // A Utf8 entry is a u2 byte length followed by that many bytes of modified
                        // UTF-8.
                        utf8[i] = DecodeModifiedUtf8(content, position, length);
                        position += length;
                        break;
                    case 7:
                        // Stores the index of the Class entry's Utf8 name, not the name itself. A
                        // Class entry may point to a later entry, so the name is looked up only
                        // after the whole pool is read.
                        classNames[i] = ReadU2(content, ref position);
                        break;
                    // String, MethodType, Module and Package entries each hold one u2.
                    case 8:
                    case 16:
                    case 19:
                    case 20:
                        position += 2;
                        break;
                    // MethodHandle holds a u1 kind and a u2 reference.
                    case 15:
                        position += 3;
                        break;
                    // Integer, Float, the three member references, NameAndType, Dynamic and
                    // InvokeDynamic each hold four bytes.
                    case 3:
                    case 4:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 17:
                    case 18:
                        position += 4;
                        break;
                    case 5:
                    case 6:
                        position += 8;
                        // Long and Double take two pool indexes, so the loop steps past the second
                        // one.
                        i++;
                        break;
                    default:
                        // The size of an unknown tag can't be known, so parsing stops here.
                        throw new FormatException($"Unknown constant pool tag {tag} at entry {i}.");
                }
            }

            result.Modifiers = ReadU2(content, ref position);
            // thisName keeps its slash form, for example "java/util/Map$Entry". The InnerClasses
            // entries and the constructor names are compared against that form.
            string thisName = utf8[classNames[ReadU2(content, ref position)]];
            int superIndex = ReadU2(content, ref position);
            // A super_class index of 0 means the class has no super class.
            result.SuperClassName = superIndex == 0 ? "NONE" : utf8[classNames[superIndex]].Replace('/', '.');

            int count = ReadU2(content, ref position);
            for (int i = 0; i < count; i++)
            {
                result.InterfaceList.Add(utf8[classNames[ReadU2(content, ref position)]].Replace('/', '.'));
            }

            count = ReadU2(content, ref position);
            for (int i = 0; i < count; i++)
            {
                // Skips the field's access_flags.
                position += 2;
                FieldModel field = new FieldModel();
                field.Name = utf8[ReadU2(content, ref position)];
                string descriptor = utf8[ReadU2(content, ref position)];
                field.Type = GlassUtils.FindType(descriptor);
                field.Dimension = GlassUtils.FindDimension(descriptor);
                SkipAttributes(content, ref position);
                result.Fields.Add(field);
            }

            count = ReadU2(content, ref position);
            for (int i = 0; i < count; i++)
            {
                result.Methods.Add(ReadMethod(content, ref position, utf8, thisName));
            }

            count = ReadU2(content, ref position);
            for (int i = 0; i < count; i++)
            {
                string name = utf8[ReadU2(content, ref position)];
                // end is taken from attribute_length before the body is read. Setting position to
                // it afterwards lands right after the attribute, whether it was read or not.
                int end = (int)ReadU4(content, ref position) + position;
                if (string.Equals(name, "InnerClasses", StringComparison.Ordinal))
                {
                    int entries = ReadU2(content, ref position);
                    for (int k = 0; k < entries; k++)
                    {
                        // Each entry holds inner_class_info_index, outer_class_info_index,
                        // inner_name_index and inner_class_access_flags. Only the first and third
                        // are used here.
                        int inner = ReadU2(content, ref position);
                        position += 2;
                        int innerName = ReadU2(content, ref position);
                        position += 2;
                        // Only entries that describe this class are kept. An inner_name_index of 0
                        // marks the class as anonymous.
                        if (string.Equals(utf8[classNames[inner]], thisName, StringComparison.Ordinal))
                        {
                            result.InnerClasses.Add(new InnerClassModel() { Anonymous = innerName == 0 });
                        }
                    }
                }
                position = end;
            }

            return result;
        }

        private static MethodModel ReadMethod(byte[] content, ref int position, string[] utf8, string thisName)
        {
            MethodModel result = new MethodModel();
            result.Modifiers = (MemberAccessModifiers)ReadU2(content, ref position);
            string name = utf8[ReadU2(content, ref position)];
            string descriptor = utf8[ReadU2(content, ref position)];

            result.Constructor = string.Equals(name, "<init>", StringComparison.Ordinal);
            result.StaticInitializer = string.Equals(name, "<clinit>", StringComparison.Ordinal);
            // A constructor takes the class name after the last slash. For example,
            // "java/util/Map$Entry" gives "Map$Entry".
            result.Name = result.Constructor ? thisName.Substring(thisName.LastIndexOf('/') + 1) : name;

            // Takes the return part of the descriptor. For example, "(I[Ljava/lang/String;)V"
            // gives "V", which reads as "void" with dimension 0.
            string returns = descriptor.Substring(descriptor.IndexOf(')') + 1);
            result.ReturnsType = GlassUtils.FindType(returns);
            result.ReturnsDimension = GlassUtils.FindDimension(returns);

            // Parameters take one local variable slot each, long and double two,
            // after "this" where the method is not static.
            List<int> slots = new List<int>();
            // For example, a method that isn't static with parameters (long, String, int) gets
            // slots 1, 3 and 4.
            int slot = result.Static ? 0 : 1;
            foreach (MethodArgument argument in new MethodDescriptor(descriptor).GetParameters())
            {
                VariableModel variable = new VariableModel();
                variable.VariableType = VariableType.ParameterVariable;
                variable.DescriptorString = argument.ToString();
                result.Variables.Add(variable);
                slots.Add(slot);
                // An array of long or double is a reference, so it takes one slot.
                slot += argument.Dimensions == 0 && (argument.TypeCode == 'J' || argument.TypeCode == 'D') ? 2 : 1;
            }

            int count = ReadU2(content, ref position);
            for (int i = 0; i < count; i++)
            {
                string attribute = utf8[ReadU2(content, ref position)];
                int end = (int)ReadU4(content, ref position) + position;
                if (string.Equals(attribute, "MethodParameters", StringComparison.Ordinal))
                {
                    // parameters_count is a single byte, not a u2.
                    int parameters = content[position++];
                    for (int k = 0; k < parameters; k++)
                    {
                        int nameIndex = ReadU2(content, ref position);
                        // Skips the parameter's access_flags.
                        position += 2;
                        // Extra MethodParameters entries beyond the descriptor's parameters are
                        // read and dropped.
                        if (k < result.Variables.Count)
                        {
                            result.Variables[k].Name = utf8[nameIndex];
                        }
                    }
                }
                else if (string.Equals(attribute, "Code", StringComparison.Ordinal))
                {
                    // Skips max_stack and max_locals.
                    position += 4;
                    int codeLength = (int)ReadU4(content, ref position);
                    position += codeLength;
                    int exceptions = ReadU2(content, ref position);
                    // Each exception_table entry is four u2 values, which makes 8 bytes.
                    position += 8 * exceptions;
                    int codeAttributes = ReadU2(content, ref position);
                    for (int k = 0; k < codeAttributes; k++)
                    {
                        string codeAttribute = utf8[ReadU2(content, ref position)];
                        int codeEnd = (int)ReadU4(content, ref position) + position;
                        if (string.Equals(codeAttribute, "LocalVariableTable", StringComparison.Ordinal))
                        {
                            // position is passed by value, so codeEnd alone moves the cursor past
                            // this table.
                            ReadParameterNames(content, position, utf8, slots, result.Variables);
                        }
                        position = codeEnd;
                    }
                }
                position = end;
            }

            return result;
        }

        /// <summary>
        /// Names the parameters without a name from the LocalVariableTable entries
        /// that start with the method and sit in a parameter's slot.
        /// </summary>
        private static void ReadParameterNames(byte[] content, int position, string[] utf8, List<int> slots, List<VariableModel> variables)
        {
            // Each entry is start_pc, length, name_index, descriptor_index and index, each a u2.
            int entries = ReadU2(content, ref position);
            for (int k = 0; k < entries; k++)
            {
                int startPc = ReadU2(content, ref position);
                position += 2;
                int nameIndex = ReadU2(content, ref position);
                position += 2;
                // Maps the local slot to a parameter position. It gives -1 for locals that aren't
                // parameters.
                int parameter = slots.IndexOf(ReadU2(content, ref position));
                // A start_pc of 0 picks the entry that is live from the method's start. Names
                // already taken from MethodParameters are kept.
                if (startPc == 0 && parameter >= 0 && variables[parameter].Name == null)
                {
                    variables[parameter].Name = utf8[nameIndex];
                }
            }
        }

        private static void SkipAttributes(byte[] content, ref int position)
        {
            int count = ReadU2(content, ref position);
            for (int i = 0; i < count; i++)
            {
                // Skips attribute_name_index, then jumps over attribute_length bytes.
                position += 2;
                int length = (int)ReadU4(content, ref position);
                position += length;
            }
        }

        private static int ReadU2(byte[] content, ref int position)
        {
            // Class files store every multi-byte number big-endian.
            int result = BinaryPrimitives.ReadUInt16BigEndian(content.AsSpan(position));
            position += 2;
            return result;
        }

        private static uint ReadU4(byte[] content, ref int position)
        {
            uint result = BinaryPrimitives.ReadUInt32BigEndian(content.AsSpan(position));
            position += 4;
            return result;
        }

        /// <summary>
        /// Decodes the class file's "modified UTF-8", where every char takes one to
        /// three bytes on its own (surrogates and the null char included).
        /// </summary>
        private static string DecodeModifiedUtf8(byte[] content, int start, int length)
        {
            StringBuilder builder = new StringBuilder(length);
            for (int i = start; i < start + length; i++)
            {
                int value = content[i];
                // A lead byte from 0xE0 up starts a three-byte char. For example, ED A0 80 gives
                // 0xD800, a lone surrogate that is appended as is.
                if (value >= 0xE0)
                {
                    value = ((value & 0x0F) << 12) | ((content[i + 1] & 0x3F) << 6) | (content[i + 2] & 0x3F);
                    i += 2;
                }
                else if (value >= 0xC0)
                {
                    value = ((value & 0x1F) << 6) | (content[i + 1] & 0x3F);
                    i++;
                }
                // Surrogate halves are appended one at a time, so a pair of them forms a single
                // UTF-16 character.
                builder.Append((char)value);
            }
            return builder.ToString();
        }

        #endregion // Methods

        #region Statics

        /// <summary>
        /// The one reader the library shares.
        /// </summary>
        public static ModelFileIO Instance { get; } = new ModelFileIO();

        #endregion // Statics
    }
}
