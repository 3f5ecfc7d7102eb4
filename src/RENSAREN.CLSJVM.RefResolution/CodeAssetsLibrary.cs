/*
 * Keeps a model of Java classes, fields and methods for resolving references in code. Source
 * assets added through the Register methods sit in the session's dictionaries, and each Find query
 * checks those first before loading binary classes from the classpath. Initialize must run before
 * any member that reads Classes, Fields, Methods or ClassManager, because those throw while the
 * session is null. Assignment queries sort a source-to-target conversion into a kind, using tables
 * built in the constructor plus superclass and interface walks over registered and binary classes.
 * FindMatchingMethod picks an overload by turning the call's arguments into a partial descriptor
 * and matching it against same-named methods up the ancestor chain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LookingGlass = RENSAREN.CLSJVM.LookingGlass;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// The constructor is protected, so only subclasses create instances. Many members are virtual
    /// hooks, among them FindPassableHook, WildcardWrapHook, the Determine* methods and the table
    /// setup, so a subclass can change how arguments are typed and how types convert. Messages go
    /// out through CodeLibraryMessage and session changes through LibraryStateChanged.
    /// </summary>
    public class CodeAssetsLibrary
    {
        /// <summary>
        /// The array cast check in DetermineAssignmentKind and the array supertypes set read this
        /// constant directly. The superclass walks read the settable CeilingClassName property
        /// instead.
        /// </summary>
        private const string DEFAULT_CEILING_CLASS_NAME = "java.lang.Object";
        /// <summary>
        /// Both ';' and ':' split the classpath in ValidateLibraryConfiguration, so either list
        /// style passes validation.
        /// </summary>
        private static readonly char[] classpathSeparators = new char[] { ';', ':' };
        /// <summary>
        /// Stays null until Initialize or the Session setter assigns it. The Session, ClassManager,
        /// Classes, Fields and Methods getters throw InvalidOperationException while it is null.
        /// </summary>
        private LibrarySession session;
        /// <summary>
        /// Maps a primitive name to the primitives it widens to without a cast, for example "int"
        /// to long, float and double. Primitives with no entry, such as double and boolean, widen
        /// to nothing.
        /// </summary>
        protected Dictionary<string, HashSet<string>> primitiveWideningTable;
        /// <summary>
        /// Maps a primitive to the smaller primitives a constant of that type may narrow to.
        /// DeterminePrimitiveToReferenceKind also reads it to decide whether a primitive can reach
        /// another primitive's box class.
        /// </summary>
        protected Dictionary<string, HashSet<string>> constantNarrowingTable;
        /// <summary>
        /// Maps each of the eight primitive names to the full name of its box class.
        /// DeterminePrimitiveToReferenceKind uses it to decide boxing.
        /// </summary>
        protected Dictionary<string, string> primitiveToBoxingClass;
        /// <summary>
        /// The inverse of primitiveToBoxingClass, filled from it in InitializeAssignmentTables.
        /// Unboxing checks use it, for example "java.lang.Integer" to "int".
        /// </summary>
        protected Dictionary<string, string> boxingClassToPrimitive;
        /// <summary>
        /// Non-array types that any array converts to by widening, checked first in
        /// DetermineArrayAssignmentKind.
        /// </summary>
        protected HashSet<string> arrayUniversalSupertypes;
        /// <summary>
        /// Read by TranslateBuiltin and IsTranslated. It starts as a copy of
        /// primitiveToBoxingClass, but it is a separate dictionary, so changes to it do not alter
        /// the boxing table.
        /// </summary>
        protected Dictionary<string, string> translatedBuiltins;
        /// <summary>
        /// Maps the single-letter JVM descriptor codes, including V for void, to primitive names.
        /// FindType uses it when a descriptor is not an object type.
        /// </summary>
        protected Dictionary<string, string> typecodes;

        /// <summary>
        /// Raised only through OnCodeLibraryMessage, which drops Verbose messages unless the
        /// Verbose property is true.
        /// </summary>
        public event CodeLibraryMessageHandler CodeLibraryMessage;
		
        /// <summary>
        /// Sets up a new session from the configuration. It sends a Before and an After
        /// LibraryInitialized state change around the setup and points the binary class manager at
        /// the configured classpath.
        /// </summary>
        public void Initialize(LibraryConfiguration config)
        {
            // This check runs before any state changes, so a null config leaves the library as it
            // was.
            if (config == null)
            {
                throw new ArgumentNullException("config", "The configuration cannot be null.");
            }

            // Verbose is set first so the messages sent later in this call follow the new setting.
            this.Verbose = config.Verbose;
            // Validation runs before the session is built, so an invalid classpath throws and
            // leaves any earlier session in place.
            this.ValidateLibraryConfiguration(config);
            // Replaces any earlier session outright, which drops everything registered in it.
            this.session = new LibrarySession(config.Classpath);
            // The Before event fires after the new session exists, so handlers receive the new
            // session and not null.
            this.OnStateChange(
                LibraryStateChangeEventType.LibraryInitialized,
                StateChangePhase.Before,
                "Library initialized.",
                this.session
            );
            // The classpath is passed to BinaryClassAssetManager through a static call on the
            // type, separate from the session built above.
            BinaryClassAssetManager.InitializeClassPath(config.Classpath);
            this.FileIO = LookingGlass.ModelFileIO.Instance;
            this.Message(
                "Initialized the library with the provided configuration.",
                CodeAssetLibraryMessageType.Verbose
            );
            this.Message(
                "Classpath set to: " + config.Classpath,
                CodeAssetLibraryMessageType.Verbose
            );
            // The After event fires only when every earlier step finished without throwing.
            this.OnStateChange(
                LibraryStateChangeEventType.LibraryInitialized,
                StateChangePhase.After,
                "Library initialized.",
                this.session
            );
        }

        /// <summary>
        /// Expects Initialize to have run already, because it resets the existing session object
        /// instead of building a new one. Unlike Initialize, it sends its Before event before it
        /// checks the configuration.
        /// </summary>
        public void Reinitialize(LibraryConfiguration config)
        {
            // This fires before the null check, so a null config gives handlers a Before event
            // with no matching After.
            this.OnStateChange(
                LibraryStateChangeEventType.LibraryReinitialized,
                StateChangePhase.Before,
                "Library reinitialized.",
                this.session
            );
            if (config == null)
            {
                // Error messages pass the Verbose filter, so listeners see this one before the
                // exception is thrown.
                this.Message(
                    "The configuration cannot be null for Reinitialize.",
                    CodeAssetLibraryMessageType.Error
                );
                throw new ArgumentNullException("config", "The configuration cannot be null.");
            }
            this.Verbose = config.Verbose;
            this.ValidateLibraryConfiguration(config);
            // Keeps the same session object and resets it with the new classpath, so references
            // handlers hold stay valid.
            this.session.ResetSession(config.Classpath);
            // Resets the static binary classpath to match the session. The single-argument
            // ResetSession below does not do this step.
            BinaryClassAssetManager.ResetClassPath(config.Classpath);
            this.Message(
                "Reinitialized the library with the new configuration.",
                CodeAssetLibraryMessageType.Verbose
            );
            this.Message(
                "Classpath set to: " + config.Classpath,
                CodeAssetLibraryMessageType.Verbose
            );
            this.OnStateChange(
                LibraryStateChangeEventType.LibraryReinitialized,
                StateChangePhase.After,
                "Library reinitialized.",
                this.session
            );
        }

        /// <summary>
        /// The getter throws while no session exists. The setter accepts any value, including null,
        /// which makes later reads throw again.
        /// </summary>
        public LibrarySession Session
        {
            get
            {
                if (this.session == null)
                {
                    throw new InvalidOperationException("Session is not initialized yet.");
                }

                return this.session;
            }

            set
            {
                this.session = value;
            }
        }

        public event LibraryStateChangeHandler LibraryStateChanged;

        public virtual string MainClass { get; set; }

        /// <summary>
        /// The superclass walks in FindSuperClass and in the registered branch of
        /// IsInSuperclassChain stop at this name. The constructor sets it to java.lang.Object.
        /// </summary>
        public string CeilingClassName { get; set; }

        public bool Verbose { get; set; }

        public LookingGlass.ModelFileIO FileIO { get; set; }

        /// <summary>
        /// Comes from the current session, so a Reinitialize or ResetSession that changes the
        /// session's manager also changes what this returns.
        /// </summary>
        public BinaryClassAssetManager ClassManager
        {
            get
            {
                if (this.session == null)
                {
                    throw new InvalidOperationException("Session is not initialized.");
                }

                return this.session.ClassManager;
            }
        }

        /// <summary>
        /// Keyed by ClassKey and filled by RegisterClass. Lookups elsewhere build keys that set
        /// only FullClassName.
        /// </summary>
        public Dictionary<ClassKey, ClassData> Classes
        {
            get
            {
                if (this.session == null)
                {
                    throw new InvalidOperationException("Session is not initialized.");
                }

                return this.session.Classes;
            }
        }

        /// <summary>
        /// Filled by RegisterField, keyed by host class, field type and field name.
        /// </summary>
        public Dictionary<FieldKey, FieldData> Fields
        {
            get
            {
                if (this.session == null)
                {
                    throw new InvalidOperationException("Session is not initialized.");
                }

                return this.session.Fields;
            }
        }

        /// <summary>
        /// Filled by RegisterMethod, keyed by host, name, method type, return type and parameter
        /// keys, so overloads get distinct entries.
        /// </summary>
        public Dictionary<MethodKey, MethodData> Methods
        {
            get
            {
                if (this.session == null)
                {
                    throw new InvalidOperationException("Session is not initialized.");
                }

                return this.session.Methods;
            }
        }

        /// <summary>
        /// The conversion tables are built here, so assignment queries between primitives work
        /// before Initialize. InitializeAssignmentTables is virtual, so a subclass override runs
        /// during this base constructor, before the subclass constructor body.
        /// </summary>
        protected CodeAssetsLibrary()
        {
            this.Verbose = false;
            this.CeilingClassName = CodeAssetsLibrary.DEFAULT_CEILING_CLASS_NAME;
            this.InitializeAssignmentTables();
        }

        /// <summary>
        /// Does nothing, and sends no events, when no session exists yet.
        /// </summary>
        public void ResetSession()
        {
            if (this.session != null)
            {
                this.OnStateChange(
                    LibraryStateChangeEventType.SessionReset,
                    StateChangePhase.Before,
                    "Library session reset.",
                    this.session
                );
                // The session clears its own contents. The static binary classpath is left as it
                // is.
                this.session.ResetSession();
                this.OnStateChange(
                    LibraryStateChangeEventType.SessionReset,
                    StateChangePhase.After,
                    "Library session reset.",
                    this.session
                );
            }
        }

        /// <summary>
        /// Like ResetSession() but with a new classpath. It skips ValidateLibraryConfiguration and
        /// the static BinaryClassAssetManager.ResetClassPath call that Reinitialize makes.
        /// </summary>
        public void ResetSession(string classpath)
        {
            if (this.session != null)
            {
                this.OnStateChange(
                    LibraryStateChangeEventType.SessionResetPlus,
                    StateChangePhase.Before,
                    "Library session reset w/ new classpath.",
                    this.session
                );
                this.session.ResetSession(classpath);
                this.OnStateChange(
                    LibraryStateChangeEventType.SessionResetPlus,
                    StateChangePhase.After,
                    "Library session reset w/ new classpath.",
                    this.session
                );
            }
        }

        /// <summary>
        /// Builds the event arguments even when nobody listens. The null-conditional Invoke then
        /// skips raising the event when there are no subscribers.
        /// </summary>
        protected void OnStateChange(
            LibraryStateChangeEventType eventType,
            StateChangePhase phase,
            string message,
            LibrarySession session
        )
        {
            LibraryStateChangeEventArgs lsce = new LibraryStateChangeEventArgs(
                eventType,
                phase,
                message,
                session
            );
            this.LibraryStateChanged?.Invoke(this, lsce);
        }

        /// <summary>
        /// The base version ignores callingMethod and types the argument only by the expression's
        /// own static type. Its name is a placeholder built from the hash code.
        /// DerivePartialDescriptorFromInvoke appends the returned Descriptor, so an override that
        /// resolves types better changes overload selection.
        /// </summary>
        protected virtual IRefResolutionPassable FindPassableHook(IExpression prime, MethodData callingMethod)
        {
            // A hash code of 12345 gives the name "name12345". Different expressions can share a
            // hash code and so share a name.
            string name = "name" + prime.GetHashCode().ToString();
            IRefResolutionPassable hook = new BasePassable(
                prime.ExpressionType.TypeName,
                prime.ExpressionType.ArrayDimensions,
                prime.ExpressionType.Descriptor,
                name
            );

            return hook;
        }

        /// <summary>
        /// Stores a source class under a key that splits its dotted full name into a package part
        /// and a class part. An inner or anonymous class keeps its outer class's simple name inside
        /// the class part.
        /// </summary>
        public void RegisterClass(ClassData classData)
        {
            ClassKey ckey = null;
            string[] namePieceArray = null;
            StringBuilder snipBuilder = new StringBuilder();
            int classNameStart = -1;

            if (classData == null)
            {
                throw new ArgumentNullException("classData", "The class data cannot be null.");
            }

            // A null or empty full name cannot be split into a key.
            if (classData.FullClassName == null || classData.FullClassName.Length == 0)
            {
                throw new ArgumentException(
                    "The FullClassName property of the class data cannot be null or empty.",
                    "classData"
                );
            }
            ckey = new ClassKey();
            namePieceArray = classData.FullClassName.Split('.');

            // For inner or anonymous classes the class part starts one segment earlier, so the
            // outer class name goes with it.
            if (classData.AnonymousClass || classData.InnerNamedClass)
            {
                classNameStart = namePieceArray.Length - 2;
            }
            else
            {
                classNameStart = namePieceArray.Length - 1;
            }

            // With "pkg.sub.Outer.Inner" and InnerNamedClass set, there are four pieces and
            // classNameStart is 2. The package becomes "pkg.sub" and, below, the class part
            // becomes "Outer.Inner". A plain "pkg.sub.Widget" starts at 2 as well and yields
            // "pkg.sub" and "Widget".
            for (int i = 0; i < classNameStart; i++)
            {
                if (i > 0)
                {
                    snipBuilder.Append('.');
                }
                snipBuilder.Append(namePieceArray[i]);
            }
            // A class in the default package, such as "Widget", leaves the builder empty, and the
            // package is stored as null rather than "".
            ckey.PackageName = snipBuilder.Length > 0 ? snipBuilder.ToString() : null;
            // The same builder is reused to assemble the class-name part.
            snipBuilder.Clear();

            for (int i = classNameStart; i < namePieceArray.Length; i++)
            {
                if (i > classNameStart)
                {
                    snipBuilder.Append('.');
                }
                snipBuilder.Append(namePieceArray[i]);
            }
            ckey.ClassName = snipBuilder.ToString();

            // Marks the class as a source asset. FindMatchingMethod's tie-break prefers Source
            // methods, and compiled lookups set Compiled instead.
            classData.AssetOrigin = AssetOrigin.Source;
            // The indexer overwrites silently, so registering a class again with an equal key
            // replaces the earlier data instead of throwing.
            this.Classes[ckey] = classData;
            this.Message(
                "Registered class: " + classData.FullClassName,
                CodeAssetLibraryMessageType.Verbose
            );
        }

        /// <summary>
        /// Stores a source field under a key of host class, field type and field name. The host
        /// must be set because it forms part of the key.
        /// </summary>
        public void RegisterField(FieldData fieldData)
        {
            FieldKey fieldKey = null;
            TypeKey typeKey = null;
            ClassKey classKey = null;

            if (fieldData == null)
            {
                throw new ArgumentNullException("fieldData", "The field data cannot be null.");
            }

            if (fieldData.FieldName == null || fieldData.FieldName.Length == 0)
            {
                throw new ArgumentException(
                    "The FieldName property of the field data cannot be null or empty.",
                    "fieldData"
                );
            }

            if (fieldData.HostClass == null)
            {
                throw new ArgumentException(
                    "The HostClass property of the field data cannot be null.",
                    "fieldData"
                );
            }

            // The host key carries only the full class name, not the package and class split that
            // RegisterClass builds.
            classKey = this.BuildClassKeyFromFullName(fieldData.HostClass.FullClassName);

            // A field without a type is still registered, with a null TypeKey. FindField finds it
            // only through its name scan, since its exact lookup always builds a non-null type
            // key.
            if (fieldData.Type != null)
            {
                typeKey = TypeKey.CreateTypeKey(fieldData.Type.TypeName, fieldData.Type.IsArray, fieldData.Type.ArrayDimensions);
            }
            else
            {
                typeKey = null;
            }

            fieldKey = new FieldKey(classKey, typeKey, fieldData.FieldName);
            fieldData.AssetOrigin = AssetOrigin.Source;
            // A field with the same host, type and name replaces the earlier entry.
            this.Fields[fieldKey] = fieldData;
            this.Message(
                $"Registered field: {fieldData.FieldName} Of type: {fieldData.TypeName} in class: {fieldData.HostClass.FullClassName}",
                CodeAssetLibraryMessageType.Verbose
            );
        }

        /// <summary>
        /// Stores a source method keyed by host, name, kind, return type and every parameter's type
        /// and varargs flag, so each overload gets its own entry.
        /// </summary>
        public void RegisterMethod(MethodData methodData)
        {
            MethodKey methodKey = null;
            ClassKey hostKey = null;
            TypeKey returnTypeKey = null;
            List<ParameterKey> paramKeys = null;
            MethodType methodType = MethodType.Regular;

            if (methodData == null)
            {
                throw new ArgumentNullException("methodData", "The method data cannot be null.");
            }

            if (methodData.MethodName == null || methodData.MethodName.Length == 0)
            {
                throw new ArgumentException(
                    "The MethodName property of the method data cannot be null or empty.",
                    "methodData"
                );
            }

            if (methodData.HostClass == null)
            {
                throw new ArgumentException(
                    "The HostClass property of the method data cannot be null.",
                    "methodData"
                );
            }

            hostKey = this.BuildClassKeyFromFullName(methodData.HostClass.FullClassName);

            // A missing return type gives a null return key rather than an error.
            if (methodData.ReturnType != null)
            {
                returnTypeKey = TypeKey.CreateTypeKey(methodData.ReturnType.TypeName, methodData.ReturnType.IsArray, methodData.ReturnType.ArrayDimensions);
            }
            else
            {
                returnTypeKey = null;
            }

            // Constructor keys differ from regular ones only through this MethodType, so a
            // constructor and a regular method with the same name and parameters do not collide.
            if (methodData.IsConstructor)
            {
                methodType = MethodType.Constructor;
            }

            paramKeys = new List<ParameterKey>();
            // A null parameter list is treated like an empty one, so the key gets zero parameter
            // keys.
            if (methodData.Parameters != null)
            {
                foreach (var param in methodData.Parameters)
                {
                    TypeKey paramTypeKey = null;
                    // A parameter with no type still takes up a position, with a null TypeKey, so
                    // parameter counts in the key stay accurate.
                    if (param.Type != null)
                    {
                        paramTypeKey = TypeKey.CreateTypeKey(param.Type.TypeName, param.Type.IsArray, param.Type.ArrayDimensions);
                    }
                    paramKeys.Add(new ParameterKey(paramTypeKey, param.IsVarArgs));
                }
            }

            methodKey = new MethodKey(hostKey, methodData.MethodName, methodType, returnTypeKey, paramKeys);

            methodData.AssetOrigin = AssetOrigin.Source;
            // Re-registering the same signature replaces the earlier MethodData.
            this.Methods[methodKey] = methodData;
            this.Message(
                $"Registered method: {methodData.MethodName} Of type: {methodData.ReturnTypeName} " +
                $"in class: {methodData.HostClass.FullClassName}",
                CodeAssetLibraryMessageType.Verbose
            );
        }

        /// <summary>
        /// This method checks the library's collection of class assets for a particular asset
        /// to determine if the class exists in the library's model library.
        /// </summary>
        /// N.B. The query, when it comes to wildcard types, first checks the registered 
        /// assets, and then it checks the binary class assets, in that order.
        public FindResults<ClassData> FindClass(ClassCriteria criteria, bool message = true)
        {
            // The registered dictionary is checked first and the classpath second. The result is
            // never null: a miss returns NotFound carrying a placeholder ClassData built from the
            // requested name.
            ClassData cdata = null;
            ClassKey ckey = null;
            FindResults<ClassData> retval = null;

            if (criteria == null)
            {
                throw new ArgumentNullException("criteria", "The class criteria cannot be null.");
            }

            // The lookup key sets only the nesting flag and the full name.
            ckey = new ClassKey();
            ckey.NestingClass = criteria.InnerClassName != null;
            ckey.FullClassName = criteria.FullClassName;

            if (this.Classes.TryGetValue(ckey, out cdata))
            {
                retval = new FindResults<ClassData>(cdata, this, QueryResult.Success);
            }
            else
            {
                // The placeholder is overwritten by the classpath search below, since a registered
                // miss always falls through to it.
                retval = new FindResults<ClassData>(
                    new ClassData(criteria.FullClassName, false, false),
                    this,
                    QueryResult.NotFound
                );
            }

            if (retval.Result == QueryResult.NotFound)
            {
                // The binary lookup turns an inner class request into its $ binary name before
                // loading.
                retval = this.FindBinaryClassAssetInClassPath(criteria);
            }

            // The ambiguous overload passes false so each candidate it tries does not log its own
            // result.
            if (message)
            {
                this.Message(
                    $"FindClass result for class {criteria.FullClassName}: {retval.Result}",
                    CodeAssetLibraryMessageType.Verbose
                );
            }

            return retval;
        }


        /// <summary>
        /// Tries each candidate namespace in order and keeps the first result that is not NotFound.
        /// When none resolves it returns NotFound with a ClassData built from the simple name, so
        /// Data is never null.
        /// </summary>
        public FindResults<ClassData> FindClass(AmbiguousClassCriteria criteria)
        {
            ClassData cdata = null;
            QueryResult queryResult = QueryResult.NotFound;  
            
            // The initial value is replaced at the end of the method.
            FindResults<ClassData> retval = new FindResults<ClassData>(null, this, QueryResult.NotFound);

            if (criteria == null)
            {
                throw new ArgumentNullException("criteria", "The ambiguous class criteria cannot be null.");
            }

            // A null namespace list skips the search and goes straight to the placeholder.
            if (criteria.CandidateNamespaces != null)
            {
                foreach (string candidateNamespace in criteria.CandidateNamespaces)
                {
                    // Namespace "java.util" with simple name "Map" and inner name "Entry" gives
                    // "java.util.Map.Entry". An empty namespace gives "Map.Entry".
                    ClassCriteria tempCriteria = new ClassCriteria(
                        this.BuildCandidateFullClassName(candidateNamespace, criteria)
                    );

                    tempCriteria.InnerClassName = criteria.InnerClassName;
                    tempCriteria.AnonymousClassIndex = criteria.AnonymousClassIndex;

                    // message: false keeps per-candidate noise out of the log. The one summary
                    // message is sent at the end.
                    FindResults<ClassData> found = this.FindClass(tempCriteria, message: false);
                    if (found.Result != QueryResult.NotFound)
                    {
                        cdata = found.Data;
                        queryResult = found.Result;
                        break;
                    }
                }
            }

            // The placeholder keeps the simple name with no namespace, and its inner and anonymous
            // flags come from the criteria.
            if (cdata == null)
            {
                string className = criteria.SimpleClassName;  
                if (criteria.InnerClassName != null)   
                {
                    className = className + "." + criteria.InnerClassName;
                }

                // Inner name "Entry" with AnonymousClassIndex -1 gives innerNamedClass true and
                // anonymousClass false. An index of 0 or more marks the class anonymous, and then
                // innerNamedClass is false.
                bool innerNamedClass = criteria.InnerClassName != null && criteria.AnonymousClassIndex < 0;
                bool anonymousClass = criteria.AnonymousClassIndex >= 0;
                cdata = new ClassData(className, innerNamedClass, anonymousClass);
                queryResult = QueryResult.NotFound;
            }
            retval = new FindResults<ClassData>(cdata, this, queryResult);

            this.Message(
                $"FindClass result for (ambiguous) class {criteria.SimpleClassName}: {retval.Result}",
                CodeAssetLibraryMessageType.Verbose
            );
            return retval;
        }

        /// <summary>
        /// This method checks the library's collection of field assets for a particular asset
        /// to determine if the field exists in the library's model library.
        /// </summary>
        public FindResults<FieldData> FindField(FieldCriteria criteria)
        {
            // criteria.HostClass must be non-null, since its FullClassName is read without a
            // check. With a field type the lookup is one exact key probe; without one it scans
            // every registered field. Any NotFound then falls back to the classpath.
            FindResults<FieldData> retval = null;
            FieldData field = null;
            FieldKey fkey = null;
            ClassKey hostKey = null;

            if (criteria == null)
            {
                throw new ArgumentNullException("criteria", "The field criteria cannot be null.");
            }

            hostKey = this.BuildClassKeyFromFullName(criteria.HostClass.FullClassName);

            // An exact probe hits only if the registered field's type key equals the one built
            // from these criteria.
            if (criteria.Type != null)
            {
                TypeKey typeKey = TypeKey.CreateTypeKey(criteria.Type.TypeName, criteria.Type.IsArray, criteria.Type.ArrayDimensions);
                fkey = new FieldKey(hostKey, typeKey, criteria.FieldName);
                if (this.Fields.TryGetValue(fkey, out field))
                {
                    retval = new FindResults<FieldData>(field, this, QueryResult.Success);
                }
                else
                {
                    retval = new FindResults<FieldData>(new FieldData(new ClassData(hostKey.FullClassName, false, false), criteria.FieldName), this, QueryResult.NotFound);
                }
            }
            else
            {
                // Without a type, fields of the host with the right name are scanned. The scan
                // stops at the second match and returns the first one seen with MultipleMatches.
                // Which one comes first follows the dictionary's enumeration order.
                FieldData matchingField = null;
                bool foundMultiple = false;

                foreach (var kvp in this.Fields)
                {
                    if (kvp.Key.FieldName == criteria.FieldName &&
                        kvp.Key.HostClass != null &&
                        kvp.Key.HostClass.FullClassName == hostKey.FullClassName)
                    {
                        if (matchingField == null)
                        {
                            matchingField = kvp.Value;
                        }
                        else
                        {
                            foundMultiple = true;
                            break;
                        }
                    }
                }

                if (matchingField != null)
                {
                    if (foundMultiple)
                    {
                        retval = new FindResults<FieldData>(matchingField, this, QueryResult.MultipleMatches);
                    }
                    else
                    {
                        retval = new FindResults<FieldData>(matchingField, this, QueryResult.Success);
                    }
                }
                else
                {
                    retval = new FindResults<FieldData>(new FieldData(new ClassData(hostKey.FullClassName, false, false), criteria.FieldName), this, QueryResult.NotFound);
                }
            }

            // Only NotFound goes on to the binary lookup. A MultipleMatches result from registered
            // fields is returned as it is.
            if (retval.Result == QueryResult.NotFound)
            {
                retval = this.FindBinaryFieldAssetInClassPath(criteria);
            }

            this.Message(
                $"FindField result for field {criteria.FieldName} in class {criteria.HostClass.FullClassName}: {retval.Result}",
                CodeAssetLibraryMessageType.Verbose
            );

            return retval;
        }

        /// <summary>
        /// This method checks the library's collection of method assets for a particular asset
        /// to determine if the method exists in the library's model library.
        /// </summary>
        /// N.B. The query, when it comes to wildcard types, first checks the registered 
        /// assets, and then it checks the binary class assets, in that order.
        public FindResults<MethodData> FindMethod(MethodCriteria criteria)
        {
            // criteria.HostClass must be non-null. With a parameter list the search is an exact
            // key probe, then a promotion scan over registered overloads. Without one, every
            // registered method of that name and kind matches. Then comes the binary classpath,
            // and last a synthesized default constructor.
            FindResults<MethodData> retval = null;
            MethodData mdata = null;
            MethodData matchingMethod = null;
            MethodKey mkey = null;
            ClassKey hostKey = null;

            if (criteria == null)
            {
                throw new ArgumentNullException("criteria", "The method criteria cannot be null.");
            }

            hostKey = this.BuildClassKeyFromFullName(criteria.HostClass.FullClassName);

            // An empty parameter list still takes this exact path and looks for a zero-parameter
            // signature. Only a null list means any overload.
            if (criteria.Parameters != null)
            {
                // A null return type builds a null return key, so the probe hits only methods
                // registered without a return type.
                TypeKey returnTypeKey = criteria.ReturnType != null ? TypeKey.CreateTypeKey(criteria.ReturnType.TypeName, criteria.ReturnType.IsArray, criteria.ReturnType.ArrayDimensions) : null;

                List<ParameterKey> paramKeys = new List<ParameterKey>();
                foreach (ParameterCriteria param in criteria.Parameters)
                {
                    // Every ParameterCriteria must carry a Type. Unlike RegisterMethod, this loop
                    // does not allow a null type.
                    TypeKey paramTypeKey = TypeKey.CreateTypeKey(param.Type.TypeName, param.Type.IsArray, param.Type.ArrayDimensions);
                    paramKeys.Add(new ParameterKey(paramTypeKey, param.IsVarArgs));
                }

                mkey = new MethodKey(hostKey, criteria.MethodName, criteria.MethodType, returnTypeKey, paramKeys);
                if (this.Methods.TryGetValue(mkey, out matchingMethod))
                {
                    mdata = matchingMethod;
                    retval = new FindResults<MethodData>(mdata, this, QueryResult.Success);
                }
                else
                {
                    // Returns null when no registered overload of the same arity is equal or
                    // int-promotable at every position. Only then does the placeholder NotFound
                    // below apply.
                    retval = this.FindRegisteredMethodWithIntPromotion(criteria, hostKey);
                    if (retval == null)
                    {
                        ClassData tempClassData = new ClassData(hostKey.FullClassName, false, false);
                        mdata = new MethodData(criteria.MethodName, tempClassData);
                        retval = new FindResults<MethodData>(mdata, this, QueryResult.NotFound);
                    }
                }
            }
            else
            {
                MethodData foundMethod = null;
                bool foundMultiple = false;

                // A linear scan; it stops at the second match and returns MultipleMatches with the
                // first match seen.
                foreach (var kvp in this.Methods)
                {
                    if (kvp.Key.MethodName == criteria.MethodName &&
                        kvp.Key.MethodType == criteria.MethodType &&
                        kvp.Key.HostClass != null &&
                        kvp.Key.HostClass.FullClassName == hostKey.FullClassName)
                    {
                        if (foundMethod == null)
                        {
                            foundMethod = kvp.Value;
                        }
                        else
                        {
                            foundMultiple = true;
                            break;
                        }
                    }
                }

                if (foundMethod != null)
                {
                    if (foundMultiple)
                    {
                        retval = new FindResults<MethodData>(foundMethod, this, QueryResult.MultipleMatches);
                    }
                    else
                    {
                        retval = new FindResults<MethodData>(foundMethod, this, QueryResult.Success);
                    }
                }
                else
                {
                    ClassData tempClassData = new ClassData(hostKey.FullClassName, false, false);
                    mdata = new MethodData(criteria.MethodName, tempClassData);
                    retval = new FindResults<MethodData>(mdata, this, QueryResult.NotFound);
                }
            }

            // Both branches can end in NotFound here, and then the classpath is searched with the
            // same criteria.
            if (retval.Result == QueryResult.NotFound)
            {
                retval = this.FindBinaryMethodAssetInClassPath(criteria);
            }

            // A default constructor is synthesized only for a constructor query that still failed
            // and named no parameters. A null and an empty Parameters list both count as none.
            if (retval.Result == QueryResult.NotFound && hostKey != null && criteria.MethodType == MethodType.Constructor)
            {
                bool noParams = criteria.Parameters == null || criteria.Parameters.Count == 0;
                if (noParams)
                {
                    // Returns null unless the host is registered and has no registered
                    // constructor.
                    mdata = this.TrySynthesizeDefaultConstructor(hostKey, criteria.MethodName);
                    if (mdata != null)
                    {
                        retval = new FindResults<MethodData>(mdata, this, QueryResult.Success);
                    }
                }
            }

            this.Message(
                $"FindMethod result for method {criteria.MethodName} in class {criteria.HostClass.FullClassName}: {retval.Result}",
                CodeAssetLibraryMessageType.Verbose
            );
            return retval;
        }

        /// <summary>
        /// This method determines whether the source type is assignable to the
        /// target type, and what kind of assignment that would be.
        /// </summary>
        /// <param name="sourceType">
        /// This argument is the source type, as defined by a criteria.
        /// </param>
        /// <param name="targetType">
        /// This argument is the target type, as defined by a criteria.
        /// </param>
        /// <returns>
        /// The return value is an instance of AssignmentResults, which contains the
        /// assignment kind.  If the source type is not assignable to the target type,
        /// the kind is None.
        /// </returns>
        public virtual AssignmentResults AssignToQuery(TypeCriteria sourceType, TypeCriteria targetType)
        {
            // Both types must be non-null. DetermineAssignmentKind does the classification, and
            // the result carries both criteria back to the caller.
            AssignmentResults retval = null;
            AssignmentKind kind = AssignmentKind.None;

            if (sourceType == null)
            {
                throw new ArgumentNullException("sourceType", "The source type cannot be null.");
            }

            if (targetType == null)
            {
                throw new ArgumentNullException("targetType", "The target type cannot be null.");
            }

            kind = this.DetermineAssignmentKind(sourceType, targetType);
            retval = new AssignmentResults(kind, sourceType, targetType);
            this.Message(
                $"AssignToQuery result for source type {sourceType.TypeName} and target type {targetType.TypeName}: {retval.Kind}",
                CodeAssetLibraryMessageType.Verbose
            );
            return retval;
        }

        /// <summary>
        /// Every message goes through OnCodeLibraryMessage, where Verbose ones are dropped when
        /// Verbose is false.
        /// </summary>
        public void Message(string message, CodeAssetLibraryMessageType type)
        {
            CodeAssetsLibraryMessageEventArgs args = new CodeAssetsLibraryMessageEventArgs(message, type);
            this.OnCodeLibraryMessage(args);
        }

        /// <summary>
        /// Checks run in a fixed order, and the first match decides: identity, null literal, array
        /// source, array target, then primitive and reference combinations. For int to long the
        /// primitive-to-primitive step returns WideningPrimitive. For java.lang.Integer to int,
        /// reference-to-primitive returns Unboxing.
        /// </summary>
        protected virtual AssignmentKind DetermineAssignmentKind(
            TypeCriteria sourceType,
            TypeCriteria targetType
        )
        {
            AssignmentKind retval = AssignmentKind.None;

            // The comparison uses TypeCriteria's Equals, and a match skips every later rule.
            if (sourceType.Equals(targetType))
            {
                retval = AssignmentKind.Identity;
                return retval;
            }

            // A non-primitive type named "null" stands for the null literal. It goes to any
            // reference type, and to a primitive the result stays None.
            if (string.Equals(sourceType.TypeName, "null", StringComparison.Ordinal) &&
                !sourceType.IsPrimitive)
            {
                if (!targetType.IsPrimitive)
                {
                    retval = AssignmentKind.NullToReference;
                }
                return retval;
            }

            // Any array source is handled by the array method, whether or not the target is an
            // array, so the later primitive and reference rules never see arrays as sources.
            if (sourceType.IsArray)
            {
                retval = this.DetermineArrayAssignmentKind(
                    sourceType,
                    targetType
                );
                return retval;
            }

            // A non-array source goes into an array only from java.lang.Object, and only by cast.
            // Every other source to an array target gives None.
            if (targetType.IsArray)
            {
                if (!sourceType.IsPrimitive &&
                    string.Equals(sourceType.TypeName, CodeAssetsLibrary.DEFAULT_CEILING_CLASS_NAME, StringComparison.Ordinal))
                {
                    retval = AssignmentKind.ArrayByCast;
                }
                return retval;
            }

            if (sourceType.IsPrimitive && targetType.IsPrimitive)
            {
                retval = this.DeterminePrimitiveToPrimitiveKind(
                    sourceType.TypeName,
                    targetType.TypeName
                );
                return retval;
            }

            if (sourceType.IsPrimitive && !targetType.IsPrimitive)
            {
                retval = this.DeterminePrimitiveToReferenceKind(
                    sourceType.TypeName,
                    targetType.TypeName
                );
                return retval;
            }

            if (!sourceType.IsPrimitive && targetType.IsPrimitive)
            {
                retval = this.DetermineReferenceToPrimitiveKind(
                    sourceType.TypeName,
                    targetType.TypeName
                );
                return retval;
            }

            // Only non-array, non-primitive pairs reach this point.
            retval = this.DetermineReferenceToReferenceKind(
                sourceType.TypeName,
                targetType.TypeName
            );
            return retval;
        }

        /// <summary>
        /// Non-verbose messages, such as Error, are always raised. Verbose ones are raised only
        /// when the Verbose property is true.
        /// </summary>
        protected virtual void OnCodeLibraryMessage(CodeAssetsLibraryMessageEventArgs message)
        {
            if (message.Type == CodeAssetLibraryMessageType.Verbose && !this.Verbose)
            {
                return;
            }
            this.CodeLibraryMessage?.Invoke(this, message);
        }

        /// <summary>
        /// Fills the lookup tables for primitive widening, constant narrowing, boxing and unboxing,
        /// array supertypes, builtin translation and descriptor type codes. Overrides can change
        /// them, and must fill every table, since the conversion methods read them with no null
        /// checks.
        /// </summary>
        protected virtual void InitializeAssignmentTables()
        {
            this.primitiveWideningTable = new Dictionary<string, HashSet<string>>();
            // These follow the Java widening primitive conversions. byte does not widen to char,
            // and char widens neither to byte nor to short.
            this.primitiveWideningTable["byte"] = new HashSet<string>()
                {
                    "short",
                    "int",
                    "long",
                    "float",
                    "double"
                };
            this.primitiveWideningTable["short"] = new HashSet<string>()
                {
                    "int",
                    "long",
                    "float",
                    "double"
                };
            this.primitiveWideningTable["char"] = new HashSet<string>()
                {
                    "int",
                    "long",
                    "float",
                    "double"
                };
            this.primitiveWideningTable["int"] = new HashSet<string>()
                {
                    "long",
                    "float",
                    "double"
                };
            this.primitiveWideningTable["long"] = new HashSet<string>()
                {
                    "float",
                    "double"
                };
            this.primitiveWideningTable["float"] = new HashSet<string>()
                {
                    "double"
                };

            // Only byte, short, char and int have entries. A long, float or double constant never
            // counts as NarrowingConstant, and neither does int to long, which is handled by
            // widening.
            this.constantNarrowingTable = new Dictionary<string, HashSet<string>>();
            this.constantNarrowingTable["byte"] = new HashSet<string>()
                {"char"};
            this.constantNarrowingTable["short"] = new HashSet<string>()
                {"byte", "char"};
            this.constantNarrowingTable["char"] = new HashSet<string>()
                {"byte", "short"};
            this.constantNarrowingTable["int"] = new HashSet<string>()
                {"byte", "short", "char"};

            this.primitiveToBoxingClass = new Dictionary<string, string>();
            this.primitiveToBoxingClass["boolean"] = "java.lang.Boolean";
            this.primitiveToBoxingClass["byte"] = "java.lang.Byte";
            this.primitiveToBoxingClass["short"] = "java.lang.Short";
            this.primitiveToBoxingClass["char"] = "java.lang.Character";
            this.primitiveToBoxingClass["int"] = "java.lang.Integer";
            this.primitiveToBoxingClass["long"] = "java.lang.Long";
            this.primitiveToBoxingClass["float"] = "java.lang.Float";
            this.primitiveToBoxingClass["double"] = "java.lang.Double";

            // Built by inverting the boxing table, so the two stay consistent. Every box class
            // appears once because each primitive has its own box class.
            this.boxingClassToPrimitive = new Dictionary<string, string>();
            foreach (var pair in this.primitiveToBoxingClass)
            {
                this.boxingClassToPrimitive[pair.Value] = pair.Key;
            }

            // Every Java array type is assignable to Object, Cloneable and Serializable whatever
            // its element type.
            this.arrayUniversalSupertypes = new HashSet<string>()
            {
                DEFAULT_CEILING_CLASS_NAME,
                "java.lang.Cloneable",
                "java.io.Serializable"
            };

            // Copied, not shared, so TranslateBuiltin starts with the same primitive-to-box
            // mapping as the boxing table.
            this.translatedBuiltins = new Dictionary<string, string>(this.primitiveToBoxingClass);

            // "V" is included so descriptors with a void code translate. FindType returns null for
            // any code not listed.
            this.typecodes = new Dictionary<string, string>();
            this.typecodes["B"] = "byte";
            this.typecodes["C"] = "char";
            this.typecodes["D"] = "double";
            this.typecodes["F"] = "float";
            this.typecodes["I"] = "int";
            this.typecodes["J"] = "long";
            this.typecodes["S"] = "short";
            this.typecodes["Z"] = "boolean";
            this.typecodes["V"] = "void";
        }

        /// <summary>
        /// Widening is tried first, then constant narrowing, then any remaining pair of
        /// non-boolean, non-void types becomes NarrowingPrimitiveCast. The method cannot see
        /// whether the source is a constant, so NarrowingConstant is reported and the constant
        /// check is left to the caller.
        /// </summary>
        protected virtual AssignmentKind DeterminePrimitiveToPrimitiveKind(
            string sourceName,
            string targetName
        )
        {
            AssignmentKind retval = AssignmentKind.None;

            HashSet<string> wideningTargets = null;
            // byte to double is in byte's widening set, so it returns WideningPrimitive.
            if (this.primitiveWideningTable.TryGetValue(sourceName, out wideningTargets) &&
                wideningTargets.Contains(targetName))
            {
                retval = AssignmentKind.WideningPrimitive;
                return retval;
            }

            // N.B. The following only applies to constant expressions.
            HashSet<string> narrowingTargets = null;
            // int to char is not widening but is in int's narrowing set, so it returns
            // NarrowingConstant.
            if (this.constantNarrowingTable.TryGetValue(sourceName, out narrowingTargets) &&
                narrowingTargets.Contains(targetName))
            {
                retval = AssignmentKind.NarrowingConstant;
                return retval;
            }

            bool sourceIsNumericOrChar = !string.Equals(sourceName, "boolean", StringComparison.Ordinal) &&
                                         !string.Equals(sourceName, "void", StringComparison.Ordinal);

            bool targetIsNumericOrChar = !string.Equals(targetName, "boolean", StringComparison.Ordinal) &&
                                         !string.Equals(targetName, "void", StringComparison.Ordinal);

            // double to int is in neither table, and both are numeric, so it returns
            // NarrowingPrimitiveCast. boolean to int, or anything to boolean, stays None.
            if (sourceIsNumericOrChar && targetIsNumericOrChar)
            {
                retval = AssignmentKind.NarrowingPrimitiveCast;
            }

            return retval;
        }

        /// <summary>
        /// Order of checks: direct boxing, then a box class of another primitive reachable by
        /// narrowing or widening, then the boxed type's superclass chain, then its interfaces. A
        /// source that is not one of the eight primitives, such as void, gives None at once.
        /// </summary>
        protected virtual AssignmentKind DeterminePrimitiveToReferenceKind(
            string sourcePrimitive,
            string targetReference
        )
        {
            AssignmentKind retval = AssignmentKind.None;

            string sourceBoxType = null;
            if (!this.primitiveToBoxingClass.TryGetValue(sourcePrimitive, out sourceBoxType))
            {
                return retval;
            }

            // int to java.lang.Integer matches here and returns Boxing.
            if (string.Equals(sourceBoxType, targetReference, StringComparison.Ordinal))
            {
                retval = AssignmentKind.Boxing;
                return retval;
            }

            string destinationPrimitiveForTarget = null;
            // The target is some other primitive's box. For int to java.lang.Byte, destination
            // byte is in int's narrowing set. For double to java.lang.Float, float's widening set
            // holds double. Both return NarrowingPrimitiveThenBoxingCast.
            if (this.boxingClassToPrimitive.TryGetValue(targetReference, out destinationPrimitiveForTarget))
            {
                HashSet<string> sourceNarrowingTargets = null;
                bool needsPrimitiveNarrowing =
                    this.constantNarrowingTable.TryGetValue(sourcePrimitive, out sourceNarrowingTargets) &&
                    sourceNarrowingTargets.Contains(destinationPrimitiveForTarget);

                HashSet<string> destinationWideningTargets = null;
                bool needsPrimitiveWidening =
                    this.primitiveWideningTable.TryGetValue(destinationPrimitiveForTarget, out destinationWideningTargets) &&
                    destinationWideningTargets.Contains(sourcePrimitive);

                if (needsPrimitiveNarrowing || needsPrimitiveWidening)
                {
                    retval = AssignmentKind.NarrowingPrimitiveThenBoxingCast;
                    return retval;
                }
            }

            // If no table rule applies, the source's box class is tested against the target.
            // java.lang.Integer to a registered or loadable superclass gives
            // BoxingThenWideningReference.
            if (this.IsInSuperclassChain(sourceBoxType, targetReference))
            {
                retval = AssignmentKind.BoxingThenWideningReference;
                return retval;
            }

            // The interface test sees only interfaces the loaded class data lists directly on the
            // box class or on its superclasses.
            if (this.ImplementsInterface(sourceBoxType, targetReference))
            {
                retval = AssignmentKind.BoxingThenWideningReference;
                return retval;
            }

            return retval;
        }

        /// <summary>
        /// Only the eight box classes unbox. Any other source reference, including a superclass
        /// like java.lang.Number, returns None.
        /// </summary>
        protected virtual AssignmentKind DetermineReferenceToPrimitiveKind(
            string sourceReference,
            string targetPrimitive
        )
        {
            AssignmentKind retval = AssignmentKind.None;

            string sourcePrimitive = null;
            if (!this.boxingClassToPrimitive.TryGetValue(sourceReference, out sourcePrimitive))
            {
                return retval;
            }

            // java.lang.Integer to int returns Unboxing.
            if (string.Equals(sourcePrimitive, targetPrimitive, StringComparison.Ordinal))
            {
                retval = AssignmentKind.Unboxing;
                return retval;
            }

            HashSet<string> wideningTargets = null;
            // java.lang.Integer to long unboxes to int, and int widens to long, so it returns
            // UnboxingThenWideningPrimitive.
            if (this.primitiveWideningTable.TryGetValue(sourcePrimitive, out wideningTargets) &&
                wideningTargets.Contains(targetPrimitive))
            {
                retval = AssignmentKind.UnboxingThenWideningPrimitive;
                return retval;
            }

            bool sourceUnboxedIsNumericOrChar = !string.Equals(sourcePrimitive, "boolean", StringComparison.Ordinal) &&
                                                !string.Equals(sourcePrimitive, "void", StringComparison.Ordinal);

            bool targetIsNumericOrChar = !string.Equals(targetPrimitive, "boolean", StringComparison.Ordinal) &&
                                         !string.Equals(targetPrimitive, "void", StringComparison.Ordinal);

            // java.lang.Long to int unboxes to long, then needs a narrowing cast, giving
            // UnboxingThenNarrowingPrimitiveCast. java.lang.Boolean to any numeric type stays
            // None.
            if (sourceUnboxedIsNumericOrChar && targetIsNumericOrChar)
            {
                retval = AssignmentKind.UnboxingThenNarrowingPrimitiveCast;
            }

            return retval;
        }

        /// <summary>
        /// Whether the target is an interface decides which rules apply. Class targets are tested
        /// for upcast then downcast along superclass chains. Interface targets are tested for a
        /// declared implementation, then for a cast from any non-final source.
        /// </summary>
        protected virtual AssignmentKind DetermineReferenceToReferenceKind(
            string sourceName,
            string targetName
        )
        {
            AssignmentKind retval = AssignmentKind.None;

            // IsClassInterface goes through FindClass, which can load the class from the classpath
            // and logs a verbose message. An unknown target counts as a class.
            bool targetIsInterface = this.IsClassInterface(targetName);

            if (!targetIsInterface && this.IsInSuperclassChain(sourceName, targetName))
            {
                retval = AssignmentKind.ToSuperClass;
                return retval;
            }

            if (    targetIsInterface && this.ImplementsInterface(sourceName, targetName))
            {
                retval = AssignmentKind.ToInterface;
                return retval;
            }

            // The reversed check catches downcasts, for example a superclass source into one of
            // its subclasses, which needs ToSubClassByCast.
            if (!targetIsInterface && this.IsInSuperclassChain(targetName, sourceName))
            {
                retval = AssignmentKind.ToSubClassByCast;
                return retval;
            }

            // An interface the source does not declare is still reachable by cast unless the
            // source is final. This holds for unknown sources as well, since IsClassFinal returns
            // false for them.
            if (    targetIsInterface && !this.IsClassFinal(sourceName))
            {
                retval = AssignmentKind.ToInterfaceByCast;
            }

            return retval;
        }

        /// <summary>
        /// The first registered class with this full name decides, by its Final modifier flag.
        /// Otherwise the binary class decides. A class found nowhere counts as not final.
        /// </summary>
        private bool IsClassFinal(string className)
        {
            bool retval = false;

            foreach (var cdata in this.Classes.Values)
            {
                if (string.Equals(cdata.FullClassName, className, StringComparison.Ordinal))
                {
                    retval = cdata.Modifiers.HasFlag(MemberAccessModifiers.Final);
                    return retval;
                }
            }

            var binary = this.ClassManager.LoadClass(className, false);
            if (binary != null)
            {
                retval = binary.Final; 
                return retval;
            }

            return retval;
        }

        /// <summary>
        /// A non-array target must be one of the array supertypes. An array target needs equal
        /// dimensions and reference elements related by subtyping. Element pairs are checked the
        /// same way as plain reference pairs, except interfaces are not cast to.
        /// </summary>
        protected virtual AssignmentKind DetermineArrayAssignmentKind(TypeCriteria sourceType, TypeCriteria targetType)
        {
            AssignmentKind retval = AssignmentKind.None;

            // This runs before any dimension check, so int[][] to java.lang.Object is also
            // WideningArrayReference.
            if (!targetType.IsArray && this.arrayUniversalSupertypes.Contains(targetType.TypeName))
            {
                retval = AssignmentKind.WideningArrayReference;
                return retval;
            }

            if (targetType.IsArray)
            {
                // String[][] to Object[] differs in dimensions and returns None.
                if (sourceType.ArrayDimensions != targetType.ArrayDimensions)
                {
                    return retval;
                }

                // Primitive element arrays never convert here, for example int[] to long[].
                if (sourceType.IsPrimitive || targetType.IsPrimitive)
                {
                    return retval;
                }

                string sourceElement = sourceType.TypeName;
                string targetElement = targetType.TypeName;

                if (string.Equals(sourceElement, targetElement, StringComparison.Ordinal))
                {
                    retval = AssignmentKind.Identity;
                    return retval;
                }

                // String[] to Object[] succeeds if String's superclass chain reaches Object,
                // giving WideningArrayReference.
                if (this.IsInSuperclassChain(sourceElement, targetElement) ||
                    this.ImplementsInterface(sourceElement, targetElement))
                {
                    retval = AssignmentKind.WideningArrayReference;
                    return retval;
                }

                // Object[] to String[] is the reverse case and needs ArrayByCast.
                if (this.IsInSuperclassChain(targetElement, sourceElement))
                {
                    retval = AssignmentKind.ArrayByCast;   
                }
            }

            return retval;
        }

        /// <summary>
        /// Tests whether targetName is a strict ancestor of sourceName; the class itself does not
        /// count. A registered source decides through its registered superclass names and stops at
        /// CeilingClassName. A superclass that is not registered is handed to the recursive call,
        /// which then uses the binary walk.
        /// </summary>
        private bool IsInSuperclassChain(string sourceName, string targetName)
        {
            bool retval = false;

            foreach (var cdata in this.Classes.Values)
            {
                if (string.Equals(cdata.FullClassName, sourceName, StringComparison.Ordinal))
                {
                    // With registered A extends B and B extends C, checking A against C finds that
                    // B is not C, recurses on B, and B's superclass C matches, giving true.
                    retval = cdata.Superclass != null && !cdata.FullClassName.Equals(this.CeilingClassName) &&
                        (string.Equals(cdata.Superclass.FullClassName, targetName, StringComparison.Ordinal) ||
                         this.IsInSuperclassChain(cdata.Superclass.FullClassName, targetName));
                    // A registered match returns here even when false, so the binary walk below
                    // never runs for a registered source.
                    return retval;
                }
            }

            // The binary walk follows BaseType for at most 64 steps, which bounds the loop on long
            // or cyclic chains.
            int maxDepth = 64;
            int iterations = 0;
            for (var current = this.ClassManager.LoadClass(sourceName, false);
                current != null && iterations < maxDepth;
                current = current.BaseType, iterations++)
            {
                var parentCandidate = current.BaseType;
                if (parentCandidate == null)
                {
                    break;
                }
                // Each step compares the parent's Name with the target, so the walk ends at the
                // first match or when a class has no parent.
                if (string.Equals(parentCandidate.Name, targetName, StringComparison.Ordinal))
                {
                    retval = true;
                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// For a registered source only interfaces the class itself declares are checked, not those
        /// of superclasses or superinterfaces. When that finds nothing, the binary walk checks each
        /// class's directly listed interfaces along its BaseType chain.
        /// </summary>
        private bool ImplementsInterface(string sourceName, string interfaceName)
        {
            bool retval = false;

            foreach (var cdata in this.Classes.Values)
            {
                if (string.Equals(cdata.FullClassName, sourceName, StringComparison.Ordinal))
                {
                    // A registered class with a null interface list ends the registered check, and
                    // the binary lookup below still runs.
                    if (cdata.ImplementedInterfaces == null)
                    {
                        break;
                    }
                    foreach (var implementedInterface in cdata.ImplementedInterfaces)
                    {
                        if (string.Equals(implementedInterface.FullClassName, interfaceName, StringComparison.Ordinal))
                        {
                            retval = true;
                            break;
                        }
                    }
                    break;
                }
            }

            if (retval)
            {
                return retval;
            }

            // Same 64-step bound as IsInSuperclassChain. Interfaces that only extend a listed
            // interface are not found.
            int maxDepth = 64;
            int iterations = 0;

            for (var current = this.ClassManager.LoadClass(sourceName, false);
                current != null && iterations < maxDepth;
                current = current.BaseType, iterations++)
            {
                if (current.Model != null && current.Model.InterfaceList != null)
                {
                    foreach (string implementedInterface in current.Model.InterfaceList)
                    {
                        if (string.Equals(implementedInterface, interfaceName, StringComparison.Ordinal))
                        {
                            retval = true;
                            break;
                        }
                    }
                }
                if (retval)
                {
                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Synthesizes a parameterless constructor for a registered class
        /// that declares no constructor of its own.
        /// </summary>
        /// <returns>The method data, or null when none is synthesized.</returns>
        private MethodData TrySynthesizeDefaultConstructor(
            ClassKey hostKey,
            string methodName
        )
        {
            // hostKey is looked up directly in Classes, so it must equal the key RegisterClass
            // stored. The synthesized method takes the given name and the registered ClassData,
            // with an empty parameter list.
            MethodData retval = null;
            if (hostKey != null && 
                this.Classes.ContainsKey(hostKey) &&
                !HasConstructor(hostKey))
            {
                retval = new MethodData(methodName, this.Classes[hostKey]);
                retval.IsConstructor = true;
                retval.Parameters = new List<ParameterData>();
            }

            return retval;
        }

        /// <summary>
        /// A linear scan over every registered method key that stops at the first registered
        /// constructor whose host equals ckey.
        /// </summary>
        private bool HasConstructor(ClassKey ckey)
        {
            bool retval = false;
            foreach (var methodKey in this.Methods.Keys)
            {
                if (ckey.Equals(methodKey.HostClass) &&
                    this.Methods[methodKey].IsConstructor)
                {
                    retval = true;
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Builds a readable parameter list from a method descriptor.
        /// </summary>
        /// <param name="mdescriptor">The method descriptor.</param>
        /// <returns>A code view string.</returns>
        private string FindCodeView(string mdescriptor)
        {
            string temp = mdescriptor;
            StringBuilder builder = new StringBuilder();
            List<LookingGlass.MethodArgument> arglist = null;
            int i = 0;
            int j = 0;
            int dim = 0;

            // A partial descriptor such as "(I)" has no return type, so "V" is appended before
            // parsing.
            if (mdescriptor.EndsWith(")"))
            {
                temp = temp + "V";
            }
            var methodDescriptor = new LookingGlass.MethodDescriptor(temp);
            arglist = methodDescriptor.GetParameters();
            builder.Append("(");
            for (i = 0; i < arglist.Count; i++)
            {
                // Each argument's var name is written before the next argument's type, and the
                // last one is written after the loop.
                if (i > 0)
                {
                    builder.Append(" var");
                    builder.Append(i);
                    builder.Append(", ");
                }
                builder.Append(this.FindType(arglist[i].ToString()));
                dim = this.FindDimension(arglist[i].ToString());
                for (j = 0; j < dim; j++)
                {
                    builder.Append("[]");
                }
                if (dim > 0)
                {
                    builder.Append(" ");
                }
            }
            if (arglist.Count > 0)
            {
                builder.Append(" var");
                builder.Append(arglist.Count);
            }
            builder.Append(")");
            return builder.ToString();
        }

        /// <summary>
        /// Counts leading '[' characters, so "[[I" gives 2 and "I" gives 0. A null or empty string
        /// gives 0.
        /// </summary>
        private int FindDimension(string descriptor)
        {
            int retval = 0;
            int i = 0;

            if (descriptor != null)
            {
                if (descriptor.Length > 0)
                {
                    for (i = 0; i < descriptor.Length; i++)
                    {
                        char c = descriptor[i];
                        if (c != '[')
                        {
                            break;
                        }
                        retval++;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// test must be non-null, since its parameters are read before focus is checked. A null
        /// focus returns false, which covers a failed vararg derivation in FindMatchingMethod.
        /// Counts must match. Then clues is cleared and given one slot per argument as they are
        /// compared, so a boxing note lands on that argument's slot.
        /// </summary>
        public bool WildcardMatch(
            LookingGlass.MethodDescriptor focus,
            LookingGlass.MethodDescriptor test,
            bool specific,
            InvocationAutoboxClues clues
        )
        {
            bool retval = false;
            List<LookingGlass.MethodArgument> testList = test.GetParameters();

            if (focus == null)
            {
                return false;
            }
            List<LookingGlass.MethodArgument> focusList = focus.GetParameters();

            int i = 0;
            LookingGlass.MethodArgument focusArg = null;
            LookingGlass.MethodArgument testArg = null;

            // A count mismatch returns false without clearing clues.
            if (focusList.Count == testList.Count)
            {
                retval = true;
                clues.Clear();
                for (i = 0; i < focusList.Count; i++)
                {
                    focusArg = focusList[i];
                    testArg = testList[i];
                    clues.AllocateArg();
                    // The first argument that fails stops the loop, so clues holds slots only up
                    // to that argument.
                    if (!this.WildcardMatch(focusArg, testArg, specific, clues))
                    {
                        retval = false;
                        break;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Compares one call argument (focus) with one declared parameter (test). Specific mode
        /// requires the same code, dimensions and class name. Relaxed mode also accepts subclass
        /// arguments, int promotion, boxing of a primitive into a compatible reference, and a V
        /// code against any object or array on the other side.
        /// </summary>
        public virtual bool WildcardMatch(
            LookingGlass.MethodArgument focus,
            LookingGlass.MethodArgument test,
            bool specific,
            InvocationAutoboxClues clues
        )
        {
            char testType = test.TypeCode;
            char focusType = focus.TypeCode;
            int testDimensions = test.Dimensions;
            int focusDimensions = focus.Dimensions;
            string testClass = test.ClassName;
            string focusClass = focus.ClassName;
            string tTestType = null;
            string tFocusType = null;
            bool match = false;
            bool compatCheck = false;

            // These give the Java names for the boxing test, for example "int" or
            // "java.lang.String". They are null for codes FindType does not know.
            tTestType = this.FindType(test.ToString());
            tFocusType = this.FindType(focus.ToString());

            if (testType == focusType)
            {
                if (testType != 'L')
                {
                    if (testDimensions == focusDimensions)
                    {
                        match = true;
                    }
                    else
                    {
                        match = false;
                    }
                }
                else
                {
                    if (specific)
                    {
                        compatCheck = focusClass.Equals(testClass);
                    }
                    else
                    {
                        // IsInstanceOf walks focusClass's superclass chain through FindAncesters,
                        // which throws ClassNotFoundException when a class in that chain cannot be
                        // found.
                        compatCheck = this.IsInstanceOf(focusClass, testClass);
                        // Autobox Check For Builtins When Relaxed
                        if (!compatCheck)
                        {
                            string wrapper = null;
                            if (this.WildcardWrapHook(testClass, out wrapper))
                            {
                                clues.LastIsAutoBox(wrapper);
                                // A hook match returns true before dimensions are compared and
                                // records the wrapper name as this argument's boxing clue.
                                return true;
                            }
                        }
                    }
                    if (compatCheck &&
                        testDimensions == focusDimensions)
                    {
                        match = true;
                    }
                    else
                    {
                        match = false;
                    }
                }
            }
            else if (specific)
            {
                match = false;
            }
            else
            {
                // With differing codes, an array on either side fails unless one side is V.
                if ((testType != 'V' && focusType != 'V') &&
                     (focusDimensions != 0 || testDimensions != 0)
                )
                {
                    match = false;
                }
                else if (JvmTypeRules.IsIntPromotableTo(focusType, focusDimensions, testType, testDimensions))
                {
                    match = true;
                }
                else if (testType != 'V' && focusType != 'V')
                {
                    match = this.EvaluateBoxing(tFocusType, tTestType);
                    if (match)
                    {
                        clues.LastIsAutoBox(this.TranslateBuiltin(tFocusType));
                    }
                }
                else if (testType == 'V')
                {
                    // A V parameter accepts an object or array argument only.
                    if (focusType == 'L' || focusDimensions > 0)
                    {
                        match = true;
                    }
                    else
                    {
                        match = false;
                    }
                }
                else if (testType == 'L' || testDimensions > 0)
                {
                    match = true;
                }
                else
                {
                    match = false;
                }
            }
            return match;
        }

        /// <summary>
        /// Drops everything up to the last '[' and a trailing ';', then turns L names into dotted
        /// names and looks up one-letter codes. "[[Ljava/lang/String;" gives "java.lang.String",
        /// "[I" gives "int", and an unknown code gives null. A descriptor must be non-null.
        /// </summary>
        public virtual string FindType(string descriptor)
        {
            var tcode = new System.Text.StringBuilder();

            string typeName = null;
            int lastBracket = descriptor.LastIndexOf("[", StringComparison.Ordinal);

            if (lastBracket != -1)
                tcode.Append(descriptor.Substring(lastBracket + 1));
            else
                tcode.Append(descriptor);

            if (tcode.ToString().EndsWith(";", StringComparison.Ordinal))
                tcode.Remove(tcode.Length - 1, 1);

            if (tcode.ToString().StartsWith("L", StringComparison.Ordinal))
            {
                typeName = tcode.ToString().Substring(1).Replace('/', '.');
            }
            else if (this.typecodes.ContainsKey(tcode.ToString()))
            {
                typeName = this.typecodes[tcode.ToString()];
            }
            else
            {
                typeName = null;
            }
            return typeName;
        }

        /// <summary>
        /// The base hook never matches. An override that returns true makes a relaxed object
        /// comparison succeed and records the wrapper name it gives as the boxing clue.
        /// </summary>
        public virtual bool WildcardWrapHook(
            string testClassName,
            out string specialOverrideWrap
        )
        {
            specialOverrideWrap = null;
            return false;
        }

        /// <summary>
        /// Only types in translatedBuiltins can box. "int" against "java.lang.Number" boxes to
        /// java.lang.Integer and succeeds if Number is among Integer's ancestors. A reference type
        /// name returns false at once.
        /// </summary>
        public virtual bool EvaluateBoxing(string type, string testType)
        {
            string boxType = null;
            bool retval = false;

            if (this.IsTranslated(type))
            {
                boxType = this.TranslateBuiltin(type);
                if (this.IsInstanceOf(boxType, testType))
                {
                    retval = true;
                }
            }
            return retval;
        }

        /// <summary>
        /// Names not in the table come back unchanged, so "java.lang.String" returns itself while
        /// "boolean" returns "java.lang.Boolean". A null name throws, because it is used as a
        /// dictionary key.
        /// </summary>
        public virtual string TranslateBuiltin(string builtin)
        {
            string retval = builtin;
            string translation = null;
            if (this.translatedBuiltins.TryGetValue(builtin, out translation))
            {
                retval = translation;
            }
            return retval;
        }

        public virtual bool IsTranslated(string builtin)
        {
            return this.translatedBuiltins.ContainsKey(builtin);
        }

        /// <summary>
        /// Builds a parameter list without a return type, for example "(ILjava/lang/String;)" for
        /// an int and a String argument. A null list gives "()". Arguments with no prime
        /// expression, or with no passable from the hook, are skipped, so the result can list fewer
        /// parameters than the call has.
        /// </summary>
        public virtual string DerivePartialDescriptorFromInvoke(
            string methodName,
            IArgumentList list,
            MethodData callingMethod
        )
        {
            StringBuilder builder = new StringBuilder("(");
            IExpression prime = null;
            IRefResolutionPassable passable = null;

            if (list == null)
            {
                return "()";
            }
            foreach (IMethodArgument argument in list.ArgumentArray)
            {
                prime = argument.Prime;
                if (prime != null)
                {
                    passable = this.FindPassableHook(prime, callingMethod);
                    if (passable != null)
                    {
                        builder.Append(passable.Descriptor);
                    }
                }
            }
            builder.Append(")");
            return builder.ToString();
        }

        /// <summary>
        /// Turns a partial call descriptor into one with the same arity as a varargs method, so
        /// WildcardMatch can compare them. The clue's last parameter is the vararg array, so the
        /// clue must have at least one parameter. Returns null when the call has fewer arguments
        /// than fixed parameters or a trailing argument does not match the element type.
        /// </summary>
        public LookingGlass.MethodDescriptor DerivePotentialVarargFromPartial(
            string partial,
            LookingGlass.MethodDescriptor clue
        )
        {
            LookingGlass.MethodDescriptor retval = null;
            LookingGlass.MethodDescriptor candidate = new LookingGlass.MethodDescriptor("()V");
            int i = 0;
            int fixedCount = 0;
            List<LookingGlass.MethodArgument> partialArgs = null;
            List<LookingGlass.MethodArgument> clueArgs = clue.GetParameters();
            LookingGlass.MethodArgument varargArg = clueArgs[clueArgs.Count - 1];

            fixedCount = clueArgs.Count - 1;
            // Lowering the dimension by one turns the vararg parameter into its element type. A
            // [Ljava/lang/String; parameter becomes Ljava/lang/String; for comparing each trailing
            // argument.
            varargArg.Dimensions = varargArg.Dimensions - 1;
            partialArgs = new LookingGlass.MethodDescriptor(partial + "V").GetParameters();
            bool trailingMatch = true;
            // Clue (I[Ljava/lang/String;) with partial (ILjava/lang/String;Ljava/lang/String;) has
            // fixedCount 1, and positions 1 and 2 are each compared with String. Partial (I)
            // leaves no trailing arguments, so the loop never runs and the match stands.
            for (i = fixedCount; i < partialArgs.Count && trailingMatch; i++)
            {
                // The trailing arguments fill the vararg array; one array passed whole is matched by its elements.
                if (partialArgs.Count == clueArgs.Count && partialArgs[i].Dimensions == varargArg.Dimensions + 1)
                {
                    partialArgs[i].Dimensions = varargArg.Dimensions;
                }
                InvocationAutoboxClues trailingClue = new InvocationAutoboxClues();
                trailingClue.AllocateArg();
                // Each trailing comparison uses a clue of its own that is thrown away afterwards.
                // Boxing notes for vararg elements are not recorded here.
                trailingMatch = this.WildcardMatch(partialArgs[i], varargArg, false, trailingClue);
            }
            // The candidate copies the call's fixed arguments and then the restored vararg array.
            // Its arity equals the clue's, and its fixed positions still need checking by the
            // later WildcardMatch.
            if (partialArgs.Count >= fixedCount && trailingMatch)
            {
                for (i = 0; i < fixedCount; i++)
                {
                    candidate.AddParameter(partialArgs[i]);
                }
                varargArg.Dimensions = varargArg.Dimensions + 1;
                candidate.AddParameter(varargArg);
                retval = candidate;
            }
            return retval;
        }

        /// <summary>
        /// Returns null for the ceiling class and for classes with no superclass. A class that
        /// cannot be found at all throws ClassNotFoundException instead of returning null, and
        /// FindAncesters and IsInstanceOf pass that exception on.
        /// </summary>
        public virtual string FindSuperClass(string className)
        {
            string retval = null;
            var queryResult = this.FindClass(new ClassCriteria(className));
            ClassData cdata = null;

            if (queryResult != null)
            {
                if (queryResult.Result == QueryResult.NotFound)
                {
                    throw new ClassNotFoundException("Class " + className + " not found.");
                }
                cdata = queryResult.Data;

                if (cdata.Superclass == null ||
                    cdata.FullClassName.Equals(this.CeilingClassName))
                {
                    retval = null;
                }
                else
                {
                    retval = cdata.Superclass.FullClassName;
                }
            }
            return retval;
        }

        /// <summary>
        /// Reads the Interface modifier from whichever class data FindClass returns, registered or
        /// binary. A class that cannot be found counts as not an interface.
        /// </summary>
        public virtual bool IsClassInterface(string className)
        {
            bool retval = false;
            var queryResult = this.FindClass(new ClassCriteria(className));

            if (queryResult != null &&
                queryResult.Result != QueryResult.NotFound)
            {
                retval = queryResult.Data.Modifiers.HasFlag(MemberAccessModifiers.Interface);
            }

            return retval;
        }

        /// <summary>
        /// A class may be declared to implement an interface, or it may not. 
        /// In this case, the interface declarations are taken into account - not the 
        /// resulting method legacy.
        /// </summary>
        public virtual List<string> FindImplementedInterfaces(string className)
        {
            // Lists only the interfaces the class itself declares. An unknown class gives an empty
            // list.
            List<string> retval = new List<string>();

            var queryResult = this.FindClass(new ClassCriteria(className));
            if (queryResult != null &&
                queryResult.Result != QueryResult.NotFound)
            {
                foreach (var key in queryResult.Data.ImplementedInterfaces)
                {
                    retval.Add(key.FullClassName);
                }
            }

            return retval;
        }

        /// <summary>
        /// Clears specialInterface, then appends the first name from interfacesArray that the class
        /// declares directly, so the array's order decides which one is reported. For ["A","B"] on
        /// a class declaring B, it returns true and the builder holds "B".
        /// </summary>
        public virtual bool IsImplemented(
            string className,
            string[] interfacesArray,
            StringBuilder specialInterface
        )
        {
            bool retval = false;
            var impList = this.FindImplementedInterfaces(className);
            int i = 0;

            specialInterface.Length = 0;
            for (i = 0; i < interfacesArray.Length; i++)
            {
                retval = impList.Contains(interfacesArray[i]);
                if (retval)
                {
                    specialInterface.Append(interfacesArray[i]);
                    break;
                }
            }
            return retval;
        }

        public virtual bool IsImplemented(string className, string possibleInterfaceName)
        {
            var impList = this.FindImplementedInterfaces(className);
            return impList.Contains(possibleInterfaceName);
        }

        /// <summary>
        /// Starts with the class itself and follows FindSuperClass until it returns null. pkg.B
        /// extends pkg.A gives [pkg.B, pkg.A, java.lang.Object]. FindSuperClass is also called on
        /// the ceiling class, so that class must be findable too, or ClassNotFoundException is
        /// thrown.
        /// </summary>
        public virtual List<string> FindAncesters(string className)
        {
            List<string> retval = new List<string>();

            string current = className;
            do
            {
                retval.Add(current);
                current = this.FindSuperClass(current);
            } while (current != null);
            return retval;
        }

        /// <summary>
        /// Collects same-named methods from the class and every ancestor, from both registered
        /// source and compiled classes, and compiled constructors as well. Duplicates are removed
        /// and the list is sorted by MethodData's own ordering. Throws ClassNotFoundException when
        /// any class in the chain cannot be found.
        /// </summary>
        public virtual List<MethodData> GetClassMethods(string className, string methodName)
        {

            List<string> ancesters = this.FindAncesters(className);
            List<MethodData> methodModels = new List<MethodData>();

            int i = 0;
            string stepName = null;

            for (i = 0; i < ancesters.Count; i++)
            {
                stepName = ancesters[i];

                this.CollectClassMethodsSource(stepName, methodName, methodModels);
                this.CollectClassMethodsCompiled(stepName, methodName, methodModels);

                this.CollectClassMethodsCompiled(
                    stepName,
                    methodName,
                    MethodType.Constructor,
                    methodModels
                );
            }
            // Passing through a HashSet removes entries that compare equal, such as a method found
            // in both source and compiled form. Sort then puts them in a fixed order for
            // FindMatchingMethod's first-match rules.
            var resultSet = new HashSet<MethodData>(methodModels);
            methodModels.Clear();
            methodModels.AddRange(resultSet);
            methodModels.Sort();

            // When the simple class name equals the method name and no constructor is registered,
            // a parameterless constructor is synthesized and added after the sort, so it comes
            // last.
            ClassKey hostKey = this.BuildClassKeyFromFullName(className);
            if (hostKey.ClassName == methodName && !this.HasConstructor(hostKey))
            {
                var defaultCtor = TrySynthesizeDefaultConstructor(hostKey, methodName);
                if (defaultCtor != null)
                {
                    methodModels.Add(defaultCtor);
                }
            }

            return methodModels;
        }

        /// <summary>
        /// Scans a snapshot of the registered methods and adds every one whose host full name and
        /// method name match, constructors included, without checking for duplicates.
        /// RegisterMethod rejects a null HostClass, so HostClass is never null here. Returns
        /// whether anything was added.
        /// </summary>
        public virtual bool CollectClassMethodsSource(
            string className, 
            string methodName,
            List<MethodData> methodModels
        )
        {
            bool retval = false;

            var targetMethods = this.Methods.Values.ToList();
            targetMethods.ForEach(m =>
            {
                if (m.HostClass.FullClassName == className &&
                    m.MethodName == methodName)
                {
                    methodModels.Add(m);
                    retval = true;
                }
            });
            return retval;
        }

        /// <summary>
        /// Collects compiled regular methods. Constructors go through the overload that takes a
        /// MethodType.
        /// </summary>
        public virtual bool CollectClassMethodsCompiled(
            string className, 
            string methodName,
            List<MethodData> methodModels
        )
        {
            return this.CollectClassMethodsCompiled(
                className,
                methodName,
                MethodType.Regular,
                methodModels
            );
        }

        /// <summary>
        /// The class is found first, so a class that exists only as a registered source asset gets
        /// a LoadClass attempt and then contributes nothing. Methods already in the list are
        /// skipped, and the return value says whether anything new was added.
        /// </summary>
        public virtual bool CollectClassMethodsCompiled(string className, 
                                                        string methodName,
                                                        MethodType methodType,
                                                        List<MethodData> methodModels
        )
        {
            bool retval = false;

            FindResults<ClassData> queryResult = this.FindClass(new ClassCriteria(className));
            BinaryClassData bcomp = null;
            var methodCriteria = new MethodCriteria();

            methodCriteria.HostClass = new ClassCriteria(className);
            methodCriteria.MethodName = methodName;
            methodCriteria.MethodType = methodType;

            if (queryResult != null &&
                queryResult.Result != QueryResult.NotFound)
            {
                var classData = queryResult.Data;
                bcomp = this.ClassManager.LoadClass(classData.FullClassName, false);
                if (bcomp != null)
                {
                    List<MethodData> foundMethods = bcomp.GetMethodData(methodCriteria);
                    foreach (var model in foundMethods)
                    {
                        if (!methodModels.Contains(model))
                        {
                            methodModels.Add(model);
                            retval = true;
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// A class counts as existing when it is registered or loadable from the classpath.
        /// </summary>
        public virtual bool ClassExists(string className)
        {
            FindResults<ClassData> queryResult = this.FindClass(new ClassCriteria(className));
            return !(queryResult == null || queryResult.Result == QueryResult.NotFound);
        }

        /// <summary>
        /// The class itself counts as its own ancestor, so IsInstanceOf("X","X") is true. Only
        /// superclasses are checked, not interfaces, and an unfindable class in the chain throws
        /// ClassNotFoundException.
        /// </summary>
        public virtual bool IsInstanceOf(string className, string possibleAncester)
        {
            List<string> ancestors = this.FindAncesters(className);

            return ancestors.Contains(possibleAncester);
        }

        /// <summary>
        /// Resolves a call to one overload. In the first pass, the first candidate that matches
        /// strictly is returned at once, and relaxed matches are counted. With more than one
        /// relaxed match, a second pass prefers candidates that need no boxing, source ones first.
        /// The chosen candidate's boxing clues are copied into clues. No match throws
        /// NoSuchMethodException.
        /// </summary>
        public MethodData FindMatchingMethod(
            string inClassName,
            string methodName,
            IArgumentList arglist,
            MethodData callingMethod,
            InvocationAutoboxClues clues,
            string msg
        )
        {
            int i = 0;
            MethodData testMethod = null;
            MethodData retval = null;
            MethodData defaultMatch = null;

            LookingGlass.MethodDescriptor focusDescriptor = null;
            LookingGlass.MethodDescriptor matchDescriptor = null;
            LookingGlass.MethodDescriptor testDescriptor = null;

            List<MethodData> methodSubstrate = null;
            List<InvocationAutoboxClues> candidateClues = new List<InvocationAutoboxClues>();
            string methodHead = null;

            int numPromotionBasedMatches = 0;
            int selectedIndex = -1;

            string className = inClassName;

            InvocationAutoboxClues testClue = null;
            InvocationAutoboxClues autoboxClue = null;

            // These reserved names end the search at once with null and no exception. A null
            // methodName skips this check and still goes on to the search.
            if (methodName != null)
            {
                if (methodName.Equals("___class") ||
                    methodName.Equals("___inline") ||
                    methodName.Equals("___examine") ||
                    methodName.Equals("___debug")
                    )
                {
                    return null;
                }
            }
            methodHead = this.DerivePartialDescriptorFromInvoke(
                                methodName,
                                arglist,
                                callingMethod
            );

            // Every same-named method on the class and its ancestors is a candidate, including
            // compiled constructors and a synthesized default constructor.
            methodSubstrate = this.GetClassMethods(className, methodName);
            // "V" is appended because the partial descriptor has no return type.
            focusDescriptor = new LookingGlass.MethodDescriptor(methodHead + "V");

            for (i = 0; i < methodSubstrate.Count; i++)
            {
                testMethod = methodSubstrate[i];
                testDescriptor = new LookingGlass.MethodDescriptor(testMethod.Descriptor);
                testClue = new InvocationAutoboxClues();
                // Clues are stored by index, so candidateClues[i] always belongs to
                // methodSubstrate[i], and the second pass reuses them.
                candidateClues.Add(testClue);
                if (testMethod.IsVarArgs)
                {
                    // A null derived descriptor makes WildcardMatch return false, so a call with
                    // too few arguments skips this candidate.
                    matchDescriptor = this.DerivePotentialVarargFromPartial(methodHead, testDescriptor);
                    if (this.WildcardMatch(matchDescriptor, testDescriptor, false, testClue))
                    {
                        defaultMatch = testMethod;
                        autoboxClue = testClue;
                        numPromotionBasedMatches++;
                    }
                }
                else
                {
                    if (this.WildcardMatch(focusDescriptor,testDescriptor, false, testClue))
                    {
                        // A strict match wins right away, so an exact signature beats any earlier
                        // relaxed match. With f(int) and f(java.lang.Object), an int argument
                        // returns f(int) however they are ordered.
                        if (this.WildcardMatch(focusDescriptor, testDescriptor, true, new InvocationAutoboxClues()))
                        {
                            defaultMatch = testMethod;
                            return defaultMatch;
                        }
                        defaultMatch = testMethod;
                        autoboxClue = testClue;
                        numPromotionBasedMatches++;
                    }
                }
            }

            if (numPromotionBasedMatches > 1)
            {
                // The second pass recounts using the plain focus descriptor. Vararg candidates
                // that matched only through a derived descriptor fail here. The last first-pass
                // match is kept in retval as a fallback.
                numPromotionBasedMatches = 0;
                retval = defaultMatch;
                defaultMatch = null; 
                for (i = 0; i < methodSubstrate.Count; i++)
                {
                    testMethod = methodSubstrate[i];
                    testDescriptor = new LookingGlass.MethodDescriptor(testMethod.Descriptor);
                    testClue = candidateClues[i];
                    // WildcardMatch clears the stored clue before refilling it, so the clue
                    // reflects only this comparison.
                    if (this.WildcardMatch(focusDescriptor, testDescriptor, false, testClue))
                    {
                        defaultMatch = testMethod;
                        numPromotionBasedMatches++;
                        if (!testClue.AutoBox)
                        {
                            // A match without boxing takes the selection and overrides any earlier
                            // one. A source method ends the pass, while a compiled one lets later
                            // candidates take over.
                            selectedIndex = i;
                            if (defaultMatch.AssetOrigin == AssetOrigin.Source)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // A boxing match is a fallback. Only the first non-vararg one is kept,
                            // and only while nothing is selected. With f(java.lang.Integer) and
                            // f(java.lang.Object) both boxing an int argument, the one that comes
                            // first in sort order wins.
                            if (selectedIndex == -1 && !testMethod.IsVarArgs)
                            {
                                selectedIndex = i;
                            }
                        }
                    }
                }
                // Nothing matched in the second pass, which means only varargs matched in the
                // first. The last first-pass match and its clue are restored.
                if (    defaultMatch == null)
                {
                    defaultMatch = retval;
                    clues.Absorb(autoboxClue);
                    numPromotionBasedMatches = 1;
                }

                if (selectedIndex != -1)
                {
                    defaultMatch = methodSubstrate[selectedIndex];
                    testClue = candidateClues[selectedIndex];
                    clues.Absorb(testClue);
                    numPromotionBasedMatches = 1;
                }
            }
            else if (numPromotionBasedMatches == 1)
            {
                // A single first-pass match keeps the clue its WildcardMatch call filled.
                clues.Absorb(autoboxClue);
            }

            if (defaultMatch == null)
            {
                throw new NoSuchMethodException(
                    $"Could not find method: {inClassName}.{methodName}(...)"
                );
            }
            else if (numPromotionBasedMatches > 1)
            {
                // Ambiguity remains only when several second-pass matches produced no selection.
                // The method then warns on standard error and returns the last match.
                System.Console.Error.WriteLine("Warning: There were " + numPromotionBasedMatches.ToString() +
                    " ambiguous methods found for: " + methodName + " " + this.FindCodeView(methodHead));
                System.Console.Error.WriteLine("Using the final match as the invocation.");
            }
            return defaultMatch;
        }

        /// <summary>
        /// This method checks the library's collection of class assets for a particular asset
        /// in the class path, apart from the file collection of validated class assets that
        /// may already have been registered, simply to confirm the class exists in the 
        /// library's model library.
        /// </summary>
        private FindResults<ClassData> FindBinaryClassAssetInClassPath(ClassCriteria criteria)
        {
            // Returns Success with the loaded class data, marked Compiled, or NotFound with a
            // placeholder. It never returns null.
            FindResults<ClassData> retval = null;

            if (criteria == null)
            {
                throw new System.ArgumentNullException("criteria", "The class criteria cannot be null.");
            }

            // An inner class is loaded by its binary name. "pkg.Outer.Inner" with InnerClassName
            // "Inner" becomes "pkg.Outer$Inner". The full name must contain a '.' whenever an
            // inner name is given.
            string binaryName = criteria.InnerClassName == null
                ? criteria.FullClassName
                : criteria.FullClassName.Substring(0, criteria.FullClassName.LastIndexOf('.')) + "$" + criteria.InnerClassName;
            var binary = this.ClassManager.LoadClass(binaryName, false);
            if (binary != null)
            {
                var cdata = binary.GetClassData();
                retval = new FindResults<ClassData>(
                    cdata,
                    this,
                    QueryResult.Success
                );
                // AssetOrigin is set on the same object the result holds, so the caller sees
                // Compiled.
                cdata.AssetOrigin = AssetOrigin.Compiled;
            }
            else
            {
                retval = new FindResults<ClassData>(
                    new ClassData(criteria.FullClassName, false, false),
                    this,
                    QueryResult.NotFound
                );
            }

            return retval;
        }

        /// <summary>
        /// This method checks the library's collection of field assets for a particular asset
        /// in the class path, apart from the file collection of validated class assets that
        /// may already have been registered, simply to confirm the field exists in the 
        /// library's model library.
        /// </summary>
        private FindResults<FieldData> FindBinaryFieldAssetInClassPath(FieldCriteria criteria)
        {
            // Finds the host through the binary class lookup, then loads it again by the returned
            // name to get the BinaryClassData that answers field queries. The field is found by
            // name only, and the criteria's type is ignored.
            FindResults<FieldData> retval = null;
            var hostClassCriteria = new ClassCriteria(criteria.HostClass.FullClassName);
            var hostQueryResult = this.FindBinaryClassAssetInClassPath(hostClassCriteria);
            BinaryClassData bcomp = null;
            ClassData classData = null;

            // A host that cannot be found gives NotFound with a placeholder host built from the
            // requested name.
            if (hostQueryResult.Result == QueryResult.Success)
            {
                classData = hostQueryResult.Data;
                bcomp = this.ClassManager.LoadClass(classData.FullClassName, false);
                if (bcomp != null)
                {
                    FieldData foundField = bcomp.GetFieldData(criteria.FieldName);
                    if (foundField != null)
                    {
                        retval = new FindResults<FieldData>(
                            foundField,
                            this,
                            QueryResult.Success
                        );
                        foundField.AssetOrigin = AssetOrigin.Compiled;
                    }
                    else
                    {
                        retval = new FindResults<FieldData>(
                            new FieldData(classData, criteria.FieldName),
                            this,
                            QueryResult.NotFound
                        );
                    }
                }
                else 
                {
                    retval = new FindResults<FieldData>(
                        new FieldData(classData, criteria.FieldName),
                        this,
                        QueryResult.NotFound
                    );
                }
            }
            else
            {
                retval = new FindResults<FieldData>(
                    new FieldData(new ClassData(criteria.HostClass.FullClassName, false, false), criteria.FieldName),
                    this,
                    QueryResult.NotFound
                );
            }

            return retval;
        }

        /// <summary>
        /// Attempts to find a method in registered (source) assets whose
        /// parameters match the criteria exactly or through int promotion.
        /// Returns null when no registered method qualifies.
        /// </summary>
        private FindResults<MethodData> FindRegisteredMethodWithIntPromotion(MethodCriteria criteria, ClassKey hostKey)
        {
            // Only reached from FindMethod with a non-null parameter list. Return type and varargs
            // flags are not compared. Each position must match type and dimensions exactly, or
            // pass JvmTypeRules.IsIntPromotableTo from the searched type to the registered one.
            // More than one qualifying overload gives MultipleMatches with the first one seen.
            FindResults<MethodData> retval = null;
            MethodData match = null;
            int promoMatches = 0;

            foreach (var kvp in this.Methods)
            {
                if (kvp.Key.MethodName != criteria.MethodName) continue;
                if (kvp.Key.MethodType != criteria.MethodType) continue;
                if (kvp.Key.HostClass == null) continue;
                if (kvp.Key.HostClass.FullClassName != hostKey.FullClassName) continue;
                // A registered method with a null parameter list never qualifies here, even for a
                // zero-argument search.
                if (kvp.Value.Parameters == null) continue;
                if (kvp.Value.Parameters.Count != criteria.Parameters.Count) continue;

                bool allCompatible = true;
                for (int i = 0; i < criteria.Parameters.Count; i++)
                {
                    var registeredParam = kvp.Value.Parameters[i].Type;
                    var searchedParam = criteria.Parameters[i].Type;

                    // A registered parameter with no type cannot be compared and rules out the
                    // whole overload.
                    if (registeredParam == null)
                    {
                        allCompatible = false;
                        break;
                    }

                    if (registeredParam.TypeName == searchedParam.TypeName &&
                        registeredParam.ArrayDimensions == searchedParam.ArrayDimensions)
                    {
                        continue;
                    }

                    bool compatible = JvmTypeRules.IsIntPromotableTo(
                        searchedParam.TypeName,
                        searchedParam.ArrayDimensions,
                        registeredParam.TypeName,
                        registeredParam.ArrayDimensions
                    );

                    if (!compatible)
                    {
                        allCompatible = false;
                        break;
                    }
                }

                if (allCompatible)
                {
                    if (match == null)
                    {
                        match = kvp.Value;
                    }
                    promoMatches++;
                }
            }

            if (promoMatches == 1)
            {
                retval = new FindResults<MethodData>(match, this, QueryResult.Success);
            }
            else if (promoMatches > 1)
            {
                retval = new FindResults<MethodData>(match, this, QueryResult.MultipleMatches);
            }

            return retval;
        }


        /// <summary>
        /// This method checks the library's collection of method assets for a particular asset
        /// in the class path, apart from the file collection of validated method assets that
        /// may already have been registered, simply to confirm the method exists in the 
        /// library's model library.
        /// </summary>
        private FindResults<MethodData> FindBinaryMethodAssetInClassPath(MethodCriteria criteria)
        {
            // Works like the field variant, but BinaryClassData.GetMethodData applies the full
            // criteria. One result is Success, several give MultipleMatches with the first, and
            // none gives NotFound with a placeholder under the host's data.
            FindResults<MethodData> retval = null;
            var hostClassCriteria = new ClassCriteria(criteria.HostClass.FullClassName);
            var hostQueryResult = this.FindBinaryClassAssetInClassPath(hostClassCriteria);
            BinaryClassData bcomp = null;
            ClassData classData = null;

            if (hostQueryResult.Result == QueryResult.Success)
            {
                classData = hostQueryResult.Data;
                bcomp = this.ClassManager.LoadClass(classData.FullClassName, false);
                if (bcomp != null)
                {
                    var results = bcomp.GetMethodData(criteria);
                    if (results.Count == 1)
                    {
                        retval = new FindResults<MethodData>(
                            results[0],
                            this,
                            QueryResult.Success
                        );
                        results[0].AssetOrigin = AssetOrigin.Compiled;
                    }
                    else if (results.Count > 1)
                    {
                        retval = new FindResults<MethodData>(
                            results[0],
                            this,
                            QueryResult.MultipleMatches
                        );
                        results[0].AssetOrigin = AssetOrigin.Compiled;
                    }
                    else
                    {
                        retval = new FindResults<MethodData>(
                            new MethodData(criteria.MethodName, classData),
                            this,
                            QueryResult.NotFound
                        );
                    }
                }
                else
                {
                    retval = new FindResults<MethodData>(
                        new MethodData(criteria.MethodName, classData),
                        this,
                        QueryResult.NotFound
                    );
                }
            }
            else
            {
                ClassData temp = new ClassData(criteria.HostClass.FullClassName, false, false);
                retval = new FindResults<MethodData>(
                    new MethodData(criteria.MethodName, temp),
                    this,
                    QueryResult.NotFound
                );
            }

            return retval;
        }

        /// <summary>
        /// Only FullClassName is set. Keys built here carry no package or class split, unlike the
        /// ones RegisterClass builds.
        /// </summary>
        private ClassKey BuildClassKeyFromFullName(string fullClassName)
        {
            ClassKey retval = new ClassKey();

            retval.FullClassName = fullClassName;
            return retval;
        }

        /// <summary>
        /// "java.util" and "Map" give "java.util.Map", a null or empty namespace gives "Map", and
        /// an inner name "Entry" adds ".Entry". FindBinaryClassAssetInClassPath relies on this
        /// trailing segment when it builds the $ name.
        /// </summary>
        private string BuildCandidateFullClassName(
            string candidateNamespace,
            AmbiguousClassCriteria criteria
        )
        {
            string retval;

            retval = string.IsNullOrEmpty(candidateNamespace)
                ? criteria.SimpleClassName
                : candidateNamespace + "." + criteria.SimpleClassName;

            if (criteria.InnerClassName != null)
            {
                retval = retval + "." + criteria.InnerClassName;
            }

            return retval;
        }

        private void ValidateLibraryConfiguration(LibraryConfiguration config)
        {
            char[] invalidChars = Path.GetInvalidPathChars();
            if (config.Classpath == null)
            {
                throw new System.ArgumentNullException(
                    "config.Classpath",
                    "The Classpath property cannot be null."
                );
            }
			else if (config.Classpath.Length == 0)
			{
				return;
			}

            // RemoveEmptyEntries lets "a;;b" through, but a whitespace-only entry such as "a; ;b"
            // survives the split and is rejected below after trimming.
            string[] entries = config.Classpath.Split(
                classpathSeparators,
                StringSplitOptions.RemoveEmptyEntries
            );
            foreach (string rawEntry in entries)
            {
                string entry = rawEntry.Trim();
                if (entry.Length == 0)
                {
                    throw new System.ArgumentException(
                        "The Classpath contains an empty or whitespace-only entry.",
                        "config"
                    );
                }
                string pathPart = entry;
                if (   pathPart.EndsWith(Path.DirectorySeparatorChar + "*") ||
                       pathPart.EndsWith(Path.AltDirectorySeparatorChar + "*")
                   )
                {
                    pathPart = pathPart.Substring(0, pathPart.Length - 2);
                }
                if (pathPart.IndexOfAny(invalidChars) >= 0)
                {
                    throw new System.ArgumentException(
                        "The Classpath entry '" + entry + "' contains invalid path characters.",
                        "config"
                    );
                }
                // Path.GetExtension returns an empty string for "lib" and ".zip" for
                // "classes.zip". The first passes without further checks, and the second throws
                // unless a directory of that name exists.
                string extension = Path.GetExtension(pathPart).ToLowerInvariant();
                if (extension.Length > 0 &&
                    extension != ".jar" &&
                    extension != ".jmod" && // For Java 9 compatibility
                    !System.IO.Directory.Exists(pathPart))
                {
                    throw new System.ArgumentException(
                        $"The Classpath entry '{entry}' specifies an unsupported file type '{extension}'. " +
                        "Only .jar files, .jmod files, and directory paths are valid classpath entries.",
                        "config"
                    );
                }
            }
        }
    }
}
