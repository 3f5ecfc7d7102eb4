/*
 * Holds what is known about one Java class: its full name, whether it is inner or anonymous, its
 * access modifiers, its superclass key, its implemented interface keys and the asset it came from.
 * Each constructor fills a subset of these, and a missing superclass falls back to
 * ClassKey.OBJECT. Equals and GetHashCode cover every field, including AssetOrigin and the order
 * of the interfaces. FunctionalEquals applies the same checks but skips AssetOrigin, so records of
 * one class taken from different origins still match. Descriptor is computed from FullClassName on
 * each read.
 */
using System.Collections.Generic;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Represents data about a Java class
    /// </summary>
    public class ClassData
    {
        /// <summary>
        /// Leaves FullClassName null and the flags, Modifiers and AssetOrigin at their default
        /// values; ImplementedInterfaces is the empty list from its property initializer, not null.
        /// </summary>
        public ClassData()
        {
            this.FullClassName = null;
            this.Superclass = ClassKey.OBJECT;
        }


        /// <summary>
        /// Sets Modifiers to None explicitly; the interface list stays the empty list from the
        /// property initializer.
        /// </summary>
        public ClassData(string fullClassName, bool innerNamedClass = false, bool anonymousClass = false )
        {
            this.FullClassName = fullClassName;
            this.InnerNamedClass = innerNamedClass;
            this.AnonymousClass = anonymousClass;
            this.Modifiers = MemberAccessModifiers.None;
            this.Superclass = ClassKey.OBJECT;
        }

        /// <summary>
        /// A null superclass argument becomes ClassKey.OBJECT, the same default the other
        /// constructors use.
        /// </summary>
        public ClassData(string fullClassName, MemberAccessModifiers modifiers, bool innerNamedClass = false, bool anonymousClass = false, ClassKey? superclass=null)
        {
            this.FullClassName = fullClassName;
            this.InnerNamedClass = innerNamedClass;
            this.AnonymousClass = anonymousClass;
            this.Modifiers = modifiers;
            this.Superclass = superclass ?? ClassKey.OBJECT;
        }


        /// <summary>
        /// Stores the caller's list reference itself, so later edits to that list change this
        /// object's hash and equality; a null list is replaced by a new empty one.
        /// </summary>
        public ClassData(string fullClassName, MemberAccessModifiers modifiers, List<ClassKey> implementedInterfaces, bool innerNamedClass = false, bool anonymousClass = false, ClassKey? superclass = null)
        {
            this.FullClassName = fullClassName;
            this.InnerNamedClass = innerNamedClass;
            this.AnonymousClass = anonymousClass;
            this.Modifiers = modifiers;
            this.Superclass = superclass ?? ClassKey.OBJECT;
            this.ImplementedInterfaces = implementedInterfaces ?? new List<ClassKey>();
        }


        /// <summary>
        /// Compared by Equals, mixed into GetHashCode and printed by ToString, but ignored by
        /// FunctionalEquals.
        /// </summary>
        public AssetOrigin AssetOrigin { get; set; }


        /// <summary>
        /// Gets or sets the fully qualified name of the class.
        /// </summary>
        public string? FullClassName { get; set; }

        /// <summary>
        /// Gets or sets a boolean flag indicating if the class is an inner named class.
        /// </summary>
        public bool InnerNamedClass { get; set; }


        /// <summary>
        /// Gets or sets a boolean flag indicating if the class is an anonymous class.
        /// </summary>
        public bool AnonymousClass { get; set; }


        /// <summary>
        /// Gets or sets the member access modifiers.
        /// </summary>
        public MemberAccessModifiers Modifiers { get; set; }

        /// <summary>
        /// Gets or sets the superclass key (fully qualified name of the direct superclass).
        /// The value should be ClassKey.OBJECT for OpenJDK 8 for java.lang.Object.
        /// </summary>
        public ClassKey Superclass { get; set; } = ClassKey.OBJECT;

        /// <summary>
        /// Gets or sets the list of implemented interfaces (fully qualified names).
        /// </summary>
        public List<ClassKey> ImplementedInterfaces { get; set; } = new List<ClassKey>();


        /// <summary>
        /// Recomputed on every read by passing FullClassName to
        /// LookingGlass.DescriptorGenerator.Decode; nothing is cached, so changing FullClassName
        /// changes the result.
        /// </summary>
        public string Descriptor
        {
            get
            {
                return LookingGlass.DescriptorGenerator.Decode(this.FullClassName!);
            }
        }


        /// <summary>
        /// Folds each field in with the 17/31 multiply-and-add scheme; interface hashes are added
        /// in list order, so the same interfaces in another order usually hash differently, and
        /// null entries add 0. Every field it reads has a public setter, so changing one while the
        /// object is a dictionary key or set member leaves it under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + (this.FullClassName != null ? this.FullClassName.GetHashCode() : 0);
            hash = hash * 31 + this.InnerNamedClass.GetHashCode();
            hash = hash * 31 + this.AnonymousClass.GetHashCode();
            hash = hash * 31 + (this.Superclass != null ? this.Superclass.GetHashCode() : 0);
            hash = hash * 31 + this.Modifiers.GetHashCode();
            hash = hash * 31 + this.AssetOrigin.GetHashCode();
            if (this.ImplementedInterfaces != null)
            {
                foreach (ClassKey interfaceClass in this.ImplementedInterfaces)
                {
                    hash = hash * 31 + (interfaceClass != null ? interfaceClass.GetHashCode() : 0);
                }
            }
            return hash;
        }


        /// <summary>
        /// Compares the scalar fields first and returns false on the first mismatch. Interfaces are
        /// compared position by position with object.Equals, so [A, B] and [B, A] are not equal.
        /// When both lists are null it returns true at once, because every other field has already
        /// matched.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not ClassData other)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!string.Equals(this.FullClassName, other.FullClassName, System.StringComparison.Ordinal))
            {
                return false;
            }

            if (this.InnerNamedClass != other.InnerNamedClass)
            {
                return false;
            }

            if (this.AnonymousClass != other.AnonymousClass)
            {
                return false;
            }

            if (!object.Equals(this.Superclass, other.Superclass))
            {
                return false;
            }

            if (this.AssetOrigin != other.AssetOrigin)
            {
                return false;
            }

            if (this.Modifiers != other.Modifiers)
            {
                return false;
            }

            if (this.ImplementedInterfaces == null && other.ImplementedInterfaces == null)
            {
                return true;
            }
            else if (this.ImplementedInterfaces == null || other.ImplementedInterfaces == null)
            {
                return false;
            }

            if (this.ImplementedInterfaces.Count != other.ImplementedInterfaces.Count)
            {
                return false;
            }

            for (int counter = 0; counter < this.ImplementedInterfaces.Count; counter += 1)
            {
                if (!object.Equals(this.ImplementedInterfaces[counter], other.ImplementedInterfaces[counter]))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Same steps as Equals without the AssetOrigin check. Two records with equal name, flags,
        /// superclass, modifiers and interfaces but different origins pass here and fail Equals.
        /// GetHashCode still includes AssetOrigin, so its values cannot be used to group objects by
        /// this comparison.
        /// </summary>
        public virtual bool FunctionalEquals(object? obj)
        {
            if (obj is not ClassData other)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!string.Equals(this.FullClassName, other.FullClassName, System.StringComparison.Ordinal))
            {
                return false;
            }

            if (this.InnerNamedClass != other.InnerNamedClass)
            {
                return false;
            }

            if (this.AnonymousClass != other.AnonymousClass)
            {
                return false;
            }

            if (!object.Equals(this.Superclass, other.Superclass))
            {
                return false;
            }

            if (this.Modifiers != other.Modifiers)
            {
                return false;
            }

            if (this.ImplementedInterfaces == null && other.ImplementedInterfaces == null)
            {
                return true;
            }
            else if (this.ImplementedInterfaces == null || other.ImplementedInterfaces == null)
            {
                return false;
            }

            if (this.ImplementedInterfaces.Count != other.ImplementedInterfaces.Count)
            {
                return false;
            }

            for (int counter = 0; counter < this.ImplementedInterfaces.Count; counter += 1)
            {
                if (!object.Equals(this.ImplementedInterfaces[counter], other.ImplementedInterfaces[counter]))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Appends a suffix for each flag that is set, then the origin in brackets. For example, a
        /// class named "a.B$C" with InnerNamedClass set prints as "a.B$C (inner) [" followed by the
        /// AssetOrigin name and "]"; with both flags set, both suffixes appear.
        /// </summary>
        public override string ToString()
        {
            string result = FullClassName ?? "(null)";
            if (InnerNamedClass == true)
            {
                result += " (inner)";
            }
            if (AnonymousClass == true)
            {
                result += " (anonymous)";
            }
            result += $" [{this.AssetOrigin}]";
            return result;
        }
    }
}
