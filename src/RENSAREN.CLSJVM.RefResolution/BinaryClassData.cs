/*
 * Holds the bytes of one class file, parsed once into a ClassModel at construction, and turns that
 * model into the ClassData, FieldData and MethodData descriptors used for resolution. GetClassData
 * builds a new ClassData on every call, and the field and method getters each call it to fill in
 * the host class. BaseType loads the superclass on demand through the owning asset manager, so
 * walking up a superclass chain goes through that manager's cache. GetMethodData filters the
 * model's methods by kind, name and parameter types, and returns exact matches in preference to
 * widened ones.
 */
using System;
using System.Collections.Generic;
using RENSAREN.CLSJVM.LookingGlass;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Represents an instance of a loaded Java class.
    /// </summary>
    public class BinaryClassData
    {
        /// <summary>
        /// Superclass name that BaseType treats, like null, as having no superclass.
        /// </summary>
        private const string NONE = "NONE";

        private ClassModel classModel;
        private BinaryClassAssetManager classloader;

        private byte[] content = new byte[0];

        /// <summary>
        /// Constructor for the <see cref="BinaryClassData"/> class.
        /// </summary>
        public BinaryClassData(string name, byte[] content, BinaryClassAssetManager classloader)
        {
            this.content = content;
            this.Name = name;
            this.classloader = classloader;

            // The model is parsed here once and then reused by every getter and property.
            this.classModel = ModelFileIO.Instance.LoadFrom(content);
        }

        /// <summary>
        /// Nothing is cached: each call allocates a new ClassData and evaluates BaseType, which may
        /// ask the loader for the superclass.
        /// </summary>
        public ClassData GetClassData()
        {
            ClassData classData = null;
            classData = new ClassData(Name, false, false);

            classData.AnonymousClass = false;
            classData.InnerNamedClass = false;

            // AnonymousClass is set if any inner-class entry is anonymous and InnerNamedClass if
            // any entry is not, so both can be true. Example: one anonymous entry and one named
            // entry set both flags.
            if (classModel != null && classModel.InnerClasses != null && classModel.InnerClasses.Count > 0)
            {
                foreach(InnerClassModel inner in (classModel.InnerClasses))
                {
                    if (inner.Anonymous)
                    {
                        classData.AnonymousClass = true;
                    }
                    else
                    {
                        classData.InnerNamedClass = true;
                    }
                }
            }

            // With no model, Modifiers and ImplementedInterfaces keep whatever ClassData's
            // constructor gave them.
            if (classModel != null)
            {
                // A direct cast, so the model's numeric modifier bits are carried over unchanged.
                classData.Modifiers = (MemberAccessModifiers)classModel.Modifiers;

                classData.ImplementedInterfaces = new List<ClassKey>();

                // An empty or null interface list still leaves ImplementedInterfaces as an empty
                // list, not null.
                if (classModel.InterfaceList != null && classModel.InterfaceList.Count > 0)
                {
                    foreach(string interfaceClassName in classModel.InterfaceList)
                    {
                        ClassKey classKey = new ClassKey();
                        classKey.FullClassName = interfaceClassName;
                        classData.ImplementedInterfaces.Add(classKey);
                    }
                }
            }


            // BaseType is evaluated twice here; when the first call loaded the superclass, the
            // second call hits the manager's cache. The superclass key uses the name that was
            // passed to LoadClass, which is the model's SuperClassName.
            if (this.BaseType != null)
            {
                classData.Superclass = new ClassKey();
                classData.Superclass.FullClassName = this.BaseType.Name;
            }
            else
            {
                classData.Superclass = null;
            }

            return classData;
        }

        /// <summary>
        /// Builds one FieldData per model field, each with its own freshly built host ClassData, so
        /// n fields cost n GetClassData calls.
        /// </summary>
        public List<FieldData> GetAllFieldData()
        {
            List<FieldData> all = new List<FieldData>();

            foreach (FieldModel fieldMod in Model.Fields)
            {
                FieldData fieldData = new FieldData();
                fieldData.HostClass = this.GetClassData();

                fieldData.FieldName = fieldMod.Name;
                // The array flag comes from the dimension. Example: Dimension 2 gives an array
                // type with dimension 2, and Dimension 0 gives a non-array type.
                fieldData.Type = new TypeData(fieldMod.Type, fieldMod.Dimension > 0, fieldMod.Dimension);

                all.Add(fieldData);
            }

            return all;
        }

        /// <summary>
        /// Returns the first field whose name matches by ordinal equality, or null when none does.
        /// </summary>
        public FieldData GetFieldData(string fieldName)
        {
            FieldData fieldData = null;

            foreach (FieldModel fieldMod in Model.Fields)
            {
                if (fieldName.Equals(fieldMod.Name))
                {
                    fieldData = new FieldData();
                    fieldData.HostClass = this.GetClassData();

                    fieldData.FieldName = fieldMod.Name;
                    fieldData.Type = new TypeData(fieldMod.Type, fieldMod.Dimension > 0, fieldMod.Dimension);

                    break;
                }
            }
            return fieldData;
        }

        /// <summary>
        /// Returns every matching method, and returns widened matches only when there is no exact
        /// match. The result is empty but never null when nothing matches.
        /// </summary>
        public List<MethodData> GetMethodData(MethodCriteria criteria)
        {
            List<MethodData> response = new List<MethodData>();
            List<MethodData> widenedMatches = new List<MethodData>();

            ClassData classData = this.GetClassData();

            foreach (MethodModel method in Model.Methods)
            {
                bool matchCandidate = false;
                switch (criteria.MethodType)
                {
                    case MethodType.Constructor:
                        // Constructors must also match by name, while a static initializer is
                        // chosen by its flag alone.
                        matchCandidate = method.Constructor && string.Equals(method.Name, criteria.MethodName, StringComparison.Ordinal);
                        break;

                    case MethodType.StaticInitializer:
                        matchCandidate = method.StaticInitializer;
                        break;

                    default:
                        // Any other MethodType selects ordinary methods only, excluding
                        // constructors and static initializers.
                        matchCandidate = !method.Constructor && !method.StaticInitializer && string.Equals(method.Name, criteria.MethodName, StringComparison.Ordinal);
                        break;
                }

                if (matchCandidate)
                {
                    // Only parameter variables are kept, in the order the model lists them;
                    // position i is compared against criteria.Parameters[i].
                    List<VariableModel> varList = new List<VariableModel>();

                    foreach (VariableModel variable in method.Variables)
                    {
                        if (variable.VariableType == VariableType.ParameterVariable)
                        {
                            varList.Add(variable);
                        }
                    }

                    bool hasWideningMatch = false;

                    // Null Parameters means no parameter filter: every kind and name match is
                    // treated as an exact match.
                    if (criteria.Parameters != null)
                    {
                        // A different parameter count rules the method out before any type is
                        // compared.
                        if (varList.Count != criteria.Parameters.Count)
                        {
                            continue;
                        }

                        bool exactMatch = true;
                        bool allowWidening = false;
                        // Types are compared as source-style strings. A mismatch is forgiven only
                        // when JvmTypeRules.IsIntPromotableTo returns true for the requested and
                        // declared views, and that files the method as a widened match. Any other
                        // mismatch rejects the method.
                        for (int paramIndex = 0; paramIndex < criteria.Parameters.Count; paramIndex++)
                        {
                            string actualTypeView = GlassUtils.FindFieldSourceView(varList[paramIndex].DescriptorString);
                            string expectedTypeView = criteria.Parameters[paramIndex].Type.ToCodeView();
                            if (!string.Equals(actualTypeView, expectedTypeView, StringComparison.Ordinal))
                            {
                                if (JvmTypeRules.IsIntPromotableTo(expectedTypeView, 0, actualTypeView, 0))
                                {
                                    allowWidening = true;
                                    continue;
                                }

                                exactMatch = false;
                                break;
                            }
                        }

                        if (!exactMatch)
                        {
                            continue;
                        }

                        hasWideningMatch = allowWidening;
                    }

                    List<ParameterData> plist = new List<ParameterData>();
                    for (int i = 0; i < varList.Count; i++)
                    {
                        VariableModel variable = varList[i];
                        bool last = i == (varList.Count - 1);

                        ParameterData parameterData = new ParameterData(variable.Name, false);

                        // Each parameter's element type and array dimension are split out of its
                        // descriptor separately.
                        int dim = GlassUtils.FindDimension(variable.DescriptorString);
                        string type = GlassUtils.FindType(variable.DescriptorString);

                        parameterData.Type = new TypeData(type, dim > 0, dim);
                        // Only the last parameter of a vararg method is flagged as varargs.
                        parameterData.IsVarArgs = last && method.Vararg;

                        plist.Add(parameterData);
                    }

                    // The flags are assembled from the model's individual booleans rather than
                    // cast from a bitmask.
                    MemberAccessModifiers flags = MemberAccessModifiers.None;

                    if (method.Public)
                    {
                        flags = flags | MemberAccessModifiers.Public;
                    }
                    if (method.Private)
                    {
                        flags = flags | MemberAccessModifiers.Private;
                    }
                    if (method.Protected)
                    {
                        flags = flags | MemberAccessModifiers.Protected;
                    }
                    if (method.Static)
                    {
                        flags = flags | MemberAccessModifiers.Static;
                    }
                    if (method.Final)
                    {
                        flags = flags | MemberAccessModifiers.Final;
                    }
                    if (method.Abstract)
                    {
                        flags = flags | MemberAccessModifiers.Abstract;
                    }
                    if (method.Native)
                    {
                        flags = flags | MemberAccessModifiers.Native;
                    }
                    if (method.Synchronized)
                    {
                        flags = flags | MemberAccessModifiers.Synchronized;
                    }
                    if (method.Vararg)
                    {
                        flags = flags | MemberAccessModifiers.VarArgs;
                    }

                    TypeData returnType = new TypeData(method.ReturnsType, method.ReturnsDimension > 0, method.ReturnsDimension);

                    MethodData methodData = new MethodData(method.Name, classData, returnType, flags, method.Constructor, method.Vararg, plist);

                    if (hasWideningMatch)
                    {
                        widenedMatches.Add(methodData);
                    }
                    else
                    {
                        response.Add(methodData);
                    }
                }
            }

            // Example: a request for foo(int) against foo(int) and foo(long) returns only
            // foo(int). If only foo(long) exists and the promotion check passes, it returns
            // foo(long).
            if (response.Count == 0)
            {
                response = widenedMatches;
            }

            return response;
        }

        public string Name
        {
            get; set;
        }

        public byte[] Content
        {
            get
            {
                return this.content;
            }
        }

        /// <summary>
        /// Each read calls LoadClass with except false, so a superclass missing from the classpath
        /// yields null rather than an exception.
        /// </summary>
        public BinaryClassData BaseType
        {
            get
            {
                BinaryClassData response = null;
                string baseTypeName = this.classModel.SuperClassName;

                if (baseTypeName != null && !(baseTypeName.Equals(NONE)))
                {
                    response = this.classloader.LoadClass(baseTypeName, false);
                }
                return response;
            }
        }

        public bool Interface
        {
            get
            {
                return classModel.Interface;
            }
        }
        public bool Final
        {
            get
            {
                return classModel.Final;
            }
        }

        public ClassModel Model
        {
            get
            {
                return classModel;
            }
        }

        public BinaryClassAssetManager ClassLoader
        {
            get
            {
                return this.classloader;
            }
        }
    }
}
