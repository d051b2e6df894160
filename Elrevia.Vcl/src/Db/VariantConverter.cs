/*
 * Converts a value by reflection, invoking the owner type's public static op_Implicit whose return
 * type and single parameter match TResult and TSource exactly. Exceptions thrown by the operator
 * are rethrown with their original stack trace, and finding no match throws InvalidCastException.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Elrevia.Vcl.Db
{
	internal static class VariantConverter
	{
		internal static TResult Convert<TSource, TResult>(Type owner, TSource value)
		{
			foreach (MethodInfo method in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (method.Name != "op_Implicit" || method.ReturnType != typeof(TResult))
				{
					continue;
				}

				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length != 1 || parameters[0].ParameterType != typeof(TSource))
				{
					continue;
				}

				try
				{
					return (TResult)method.Invoke(null, new object[] { value });
				}
				catch (TargetInvocationException ex)
				{
					ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
					throw;
				}
			}

			throw new InvalidCastException();
		}
	}
}
