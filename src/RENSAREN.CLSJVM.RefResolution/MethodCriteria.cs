using System;
using System.Collections.Generic;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Represents criteria for finding a method in a class
/// </summary>
public class MethodCriteria
{
    /// <summary>
    /// Initializes a new instance of the MethodCriteria class
    /// </summary>
    public MethodCriteria()
    {
        // Null Parameters means the parameters are unspecified, and ToString shows "(any)". An
        // empty list means "()" instead and does not equal the null case.
        MethodName = null;
        HostClass = null;
        Parameters = null;
        ReturnType = null;
        MethodType = MethodType.Regular;
    }


    /// <summary>
    /// Initializes a new instance of the MethodCriteria class
    /// </summary>
    /// <param name="hostClass">The class that hosts the method</param>
    /// <param name="methodName">The method name</param>
    /// <exception cref="ArgumentNullException">Thrown when hostClass or methodName is null</exception>
    public MethodCriteria(ClassCriteria hostClass, string methodName)
    {
        // Parameters and ReturnType are left null and the method type is Regular.
        HostClass = hostClass ?? throw new ArgumentNullException(nameof(hostClass), "The host class name cannot be null.");
        MethodName = methodName ?? throw new ArgumentNullException(nameof(methodName), "The method name cannot be null.");
        Parameters = null;
        ReturnType = null;
        MethodType = MethodType.Regular;
    }


    /// <summary>
    /// Initializes a new instance of the MethodCriteria class
    /// </summary>
    /// <param name="hostClass">The class that hosts the method</param>
    /// <param name="methodName">The method name</param>
    /// <param name="parameters">The method parameters</param>
    /// <param name="returnType">The method return type (can be null)</param>
    /// <param name="methodType">The method type (regular, static, etc.)</param>
    /// <exception cref="ArgumentNullException">Thrown when hostClass or methodName is null</exception>
    public MethodCriteria(ClassCriteria hostClass, string methodName, List<ParameterCriteria>? parameters, TypeCriteria? returnType = null, MethodType methodType = MethodType.Regular)
    {
        HostClass = hostClass ?? throw new ArgumentNullException(nameof(hostClass), "The host class name cannot be null.");
        MethodName = methodName ?? throw new ArgumentNullException(nameof(methodName), "The method name cannot be null.");
        // The list is stored by reference, not copied. Later edits by the caller change this
        // instance's hash and equality.
        Parameters = parameters;
        ReturnType = returnType;
        MethodType = methodType;
    }


    /// <summary>
    /// Gets or sets the method name
    /// </summary>
    public string? MethodName { get; set; }


    /// <summary>
    /// Gets or sets the method type (regular, static, etc.)
    /// </summary>
    public MethodType MethodType { get; set; }


    /// <summary>
    /// Gets or sets the host class for the method
    /// </summary>
    public ClassCriteria? HostClass { get; set; }


    /// <summary>
    /// Gets or sets the list of parameter types for the method
    /// </summary>
    public List<ParameterCriteria>? Parameters { get; set; }


    /// <summary>
    /// Gets or sets the method return type. Can be null.
    /// </summary>
    public TypeCriteria? ReturnType { get; set; }


    /// <summary>
    /// Returns a hash code for the method criteria
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 17;
        hash = (hash * 31) + (HostClass != null ? HostClass.GetHashCode() : 0);
        hash = (hash * 31) + (MethodName != null ? MethodName.GetHashCode() : 0);

        // Include parameters in hash
        if (Parameters != null)
        {
            // The count is hashed only for a non-null list. Null and empty lists therefore hash
            // differently, in step with Equals treating them as unequal.
            hash = (hash * 31) + Parameters.Count.GetHashCode();
            // Parameters are hashed in order. Each ParameterCriteria hash also covers its name and
            // varargs flag.
            foreach (ParameterCriteria paramInfo in Parameters)
            {
                hash = (hash * 31) + (paramInfo != null ? paramInfo.GetHashCode() : 0);
            }
        }

        // Include return type in hash
        hash = (hash * 31) + (ReturnType != null ? ReturnType.GetHashCode() : 0);

        // Include method type in hash
        hash = (hash * 31) + MethodType.GetHashCode();

        return hash;
    }


    /// <summary>
    /// Determines whether this instance equals another object
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not MethodCriteria other)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // HostClass equality defers to ClassCriteria, which compares names ordinally.
        if (!object.Equals(HostClass, other.HostClass))
        {
            return false;
        }

        if (!string.Equals(MethodName, other.MethodName, StringComparison.Ordinal))
        {
            return false;
        }

        // Check parameters
        if (Parameters == null && other.Parameters == null)
        {
            // Both null, continue checking other fields
        }
        else if (Parameters == null || other.Parameters == null)
        {
            return false; // One is null, the other is not
        }
        else
        {
            // Check parameter count
            if (Parameters.Count != other.Parameters.Count)
            {
                return false;
            }

            // Check each parameter
            for (int paramCounter = 0; paramCounter < Parameters.Count; paramCounter++)
            {
                // Parameters are compared position by position, so the same parameters in another
                // order give a different criteria. ParameterName takes part, so parameters
                // differing only by name do not match.
                if (!object.Equals(Parameters[paramCounter], other.Parameters[paramCounter]))
                {
                    return false;
                }
            }
        }

        // Check return type and method type
        return object.Equals(ReturnType, other.ReturnType) &&
               MethodType == other.MethodType;
    }


    /// <summary>
    /// Returns a string representation of this criteria for debugging
    /// </summary>
    public override string ToString()
    {
        string classStr = HostClass != null ? HostClass.ToString() : "(null)";
        string paramStr = "(any)";

        if (Parameters != null)
        {
            // java.lang.Math.max with primitive int parameters a and b and return type int prints
            // "java.lang.Math.max(int (primitive) a, int (primitive) b) : int (primitive)
            // [Regular]".
            paramStr = "(" + string.Join(", ", Parameters) + ")";
        }

        string returnTypeStr = ReturnType != null ? ReturnType.ToString() : "(any)";

        return $"{classStr}.{MethodName ?? "(null)"}{paramStr} : {returnTypeStr} [{MethodType}]";
    }
}
