/*
 * Holds the built-in methods and the one built-in field that interpreted programs can call, and
 * runs them when called. The private constructor fills `methods` with NativeMethod entries. Each
 * entry pairs an implementation object with a name, an optional class name, a return type and
 * nameless formal parameter types, and a null name marks a constructor. ResolveMethod and
 * ResolveConstructor pick an entry by class name, name and argument fit. DispatchNativeMethod then
 * pushes an activation frame, binds `this` for instance calls, runs the implementation and turns
 * any failure into a RuntimeError placed at the caller's last source location. Implementations
 * reach their receiver through that `this` variable, and file readers and writers keep their .NET
 * streams in the receiver's NativeState dictionary.
 */
using Common.Services;
using Interpreter.Compilation.Events;
using Interpreter.Consoles;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Gui.PixelPanels;
using Interpreter.Gui.V3Panels;
using Interpreter.Methods;
using Interpreter.Objects;
using Interpreter.Parsing;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Interpreter.Native
{
	/// <summary>
	/// Represents the native methods and variables that are
	/// available in Zalnotro.
	/// </summary>
	internal class GlobalNativeMethods
	{
		/// <summary>
		/// Searched front to back by ResolveMethod. Among overloads with the same class and name,
		/// list order decides which compatible non-exact entry is returned, so new entries should
		/// be added with that in mind.
		/// </summary>
		private List<NativeMethod> methods;
		/// <summary>
		/// Built-in fields, looked up by ResolveVariable from a class name and a field name.
		/// </summary>
		private List<NativeVariable> variables;

		private GlobalNativeMethods()
		{
			variables = new List<NativeVariable>();
			// The `length` field of ArrayAsClass is served natively: its value is read from the
			// receiver's NativeState rather than from a stored variable.
			variables.Add(new Native_class_ArrayAsClass_int_length() { ClassName = "ArrayAsClass", Name = "length" });
			methods = new List<NativeMethod>();

			// Entries with no ClassName are global functions. ResolveMethod matches them when it
			// is given a null class, because a null ClassName equals the null className computed
			// there.
			methods.Add(new NativeMethod(new Native_void_terminate_Impl()) { Name = new NameSourceInterval("terminate") });
			methods.Add(new NativeMethod(new Native_double_runtime_Impl()) { Name = new NameSourceInterval("runtime"), ReturnType = DoubleType.Type });
			methods.Add(new NativeMethod(new Native_long_currentTimeMillis_Impl()) { Name = new NameSourceInterval("currentTimeMillis"), ReturnType = LongType.Type });

			// The three throwRuntimeError overloads share one implementation, which accepts any
			// parameter count. The first String is an ErrorId member name and the remaining one or
			// two Strings become the error's details.
			methods.Add(new NativeMethod(new Native_void_throwRuntimeError_Impl()) { Name = new NameSourceInterval("throwRuntimeError"), }
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));
			methods.Add(new NativeMethod(new Native_void_throwRuntimeError_Impl()) { Name = new NameSourceInterval("throwRuntimeError"), }
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String"))
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));
			methods.Add(new NativeMethod(new Native_void_throwRuntimeError_Impl()) { Name = new NameSourceInterval("throwRuntimeError"), }
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String"))
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String"))
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));
			
			// Instance method of ArrayAsClass taking a dimension index. It is checked and answered
			// by Native_class_ArrayAsClass_int_getLength_int.
			methods.Add(new NativeMethod(new Native_class_ArrayAsClass_int_getLength_int()) { ClassName = "ArrayAsClass",
				Name = new NameSourceInterval("getLength"),
				ReturnType = IntegerType.Type
			}.AddNamelessFormalParameter(IntegerType.Type));

			// The Object and Thread methods are added here. Their position in the list matters
			// only relative to entries with the same class and name.
			InitNativeMethodsClassObject();
			InitNativeMethodsClassThread();

			// println takes no arguments and only ends the current console line. Text is written
			// with the print overloads.
			methods.Add(new NativeMethod(new Native_void_println_Impl()) { Name = new NameSourceInterval("println") });
			// The long, ulong, float, double and decimal overloads all share one implementation
			// that writes the boxed value directly. Which entry an argument of another numeric
			// type lands on depends on NativeMethod.CanHandle and CanHandleExact together with
			// this list order.
			methods.Add(new NativeMethod(new Native_void_print_any_type_by_tostring_Impl()) { Name = new NameSourceInterval("print") }.AddNamelessFormalParameter(LongType.Type));
			methods.Add(new NativeMethod(new Native_void_print_any_type_by_tostring_Impl()) { Name = new NameSourceInterval("print") }.AddNamelessFormalParameter(ULongType.Type));
			methods.Add(new NativeMethod(new Native_void_print_any_type_by_tostring_Impl()) { Name = new NameSourceInterval("print") }.AddNamelessFormalParameter(FloatType.Type));
			methods.Add(new NativeMethod(new Native_void_print_any_type_by_tostring_Impl()) { Name = new NameSourceInterval("print") }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_void_print_any_type_by_tostring_Impl()) { Name = new NameSourceInterval("print") }.AddNamelessFormalParameter(DecimalType.Type));
			// bool and char have their own implementations. The bool one writes lowercase
			// true/false instead of leaving the text to the console.
			methods.Add(new NativeMethod(new Native_void_print_bool_Impl()) { Name = new NameSourceInterval("print") }.AddNamelessFormalParameter(BooleanType.Type));
			methods.Add(new NativeMethod(new Native_void_print_char_Impl()) { Name = new NameSourceInterval("print") }.AddNamelessFormalParameter(CharacterType.Type));
			// Class-typed parameters are declared by class name through
			// UnresolvedNativeClassParameter, whose Equals compares against a Class by its name
			// text.
			methods.Add(new NativeMethod(new Native_void_print_String_Impl()) { Name = new NameSourceInterval("print") }.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));
			methods.Add(new NativeMethod(new Native_void_clear_Impl()) { Name = new NameSourceInterval("clear") });

			// String instance methods: indexOf, toLowerCase, toUpperCase, trim and hashCode.
			InitNativeMethodsClassString();

			// Math //
			methods.Add(new NativeMethod(new Native_double_sin_double_Impl()) { Name = new NameSourceInterval("sin"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			// asin and acos reject arguments outside [-1, 1], and log and log10 reject arguments ≤
			// 0. The other one-argument math functions pass every value straight to System.Math.
			methods.Add(new NativeMethod(new Native_double_asin_double_Impl()) { Name = new NameSourceInterval("asin"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_sinh_double_Impl()) { Name = new NameSourceInterval("sinh"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_cos_double_Impl()) { Name = new NameSourceInterval("cos"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_acos_double_Impl()) { Name = new NameSourceInterval("acos"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_cosh_double_Impl()) { Name = new NameSourceInterval("cosh"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_tan_double_Impl()) { Name = new NameSourceInterval("tan"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_atan_double_Impl()) { Name = new NameSourceInterval("atan"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_atan2_double_double_Impl()) { Name = new NameSourceInterval("atan2"), ReturnType = DoubleType.Type }
				.AddNamelessFormalParameter(DoubleType.Type).AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_tanh_double_Impl()) { Name = new NameSourceInterval("tanh"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_sqrt_double_Impl()) { Name = new NameSourceInterval("sqrt"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_exp_double_Impl()) { Name = new NameSourceInterval("exp"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_log_double_Impl()) { Name = new NameSourceInterval("log"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_log10_double_Impl()) { Name = new NameSourceInterval("log10"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_ceil_double_Impl()) { Name = new NameSourceInterval("ceil"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_floor_double_Impl()) { Name = new NameSourceInterval("floor"), ReturnType = DoubleType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			// The two round overloads differ in arity and return type: round(x) returns an int,
			// and round(x, digits) returns a double.
			methods.Add(new NativeMethod(new Native_int_round_double_Impl()) { Name = new NameSourceInterval("round"), ReturnType = IntegerType.Type }.AddNamelessFormalParameter(DoubleType.Type));
			methods.Add(new NativeMethod(new Native_double_round_double_int_Impl()) { Name = new NameSourceInterval("round"), ReturnType = DoubleType.Type }
				.AddNamelessFormalParameter(DoubleType.Type).AddNamelessFormalParameter(IntegerType.Type));
			methods.Add(new NativeMethod(new Native_double_pow_double_double_Impl()) { Name = new NameSourceInterval("pow"), ReturnType = DoubleType.Type }
				.AddNamelessFormalParameter(DoubleType.Type).AddNamelessFormalParameter(DoubleType.Type));

			// format(value, pre, post, thousands) returns a String. The four arguments build a
			// .NET custom numeric format, as traced in
			// Native_string_format_double_int_int_bool_Impl.
			methods.Add(new NativeMethod(new Native_string_format_double_int_int_bool_Impl()) { Name = new NameSourceInterval("format"), ReturnType = new UnresolvedNativeClassParameter("String") }
				.AddNamelessFormalParameter(DoubleType.Type).AddNamelessFormalParameter(IntegerType.Type).AddNamelessFormalParameter(IntegerType.Type).AddNamelessFormalParameter(BooleanType.Type));

			// random //
			methods.Add(new NativeMethod(new Native_double_random_Impl()) { Name = new NameSourceInterval("random"), ReturnType = DoubleType.Type });
			methods.Add(new NativeMethod(new Native_integer_random_integer_Impl()) { Name = new NameSourceInterval("random"), ReturnType = IntegerType.Type }
				.AddNamelessFormalParameter(IntegerType.Type));
			methods.Add(new NativeMethod(new Native_integer_random_integer_integer_Impl()) { Name = new NameSourceInterval("random"), ReturnType = IntegerType.Type }
				.AddNamelessFormalParameter(IntegerType.Type).AddNamelessFormalParameter(IntegerType.Type));
			methods.Add(new NativeMethod(new Native_void_seed_integer_Impl()) { Name = new NameSourceInterval("seed") }.AddNamelessFormalParameter(IntegerType.Type));

			// date //
			methods.Add(new NativeMethod(new Native_long_getTime_Impl()) { ClassName = "Date", Name = new NameSourceInterval("getTime"), ReturnType = LongType.Type, IsGlobal = false });
			methods.Add(new NativeMethod(new Native_void_setTime_long_Impl()) { ClassName = "Date", Name = new NameSourceInterval("setTime"), IsGlobal = false }
				.AddNamelessFormalParameter(LongType.Type));

			// ticks //
			methods.Add(new NativeMethod(new Native_void_tickStart_Impl()) { Name = new NameSourceInterval("tickStart") });
			methods.Add(new NativeMethod(new Native_void_tickStop_Impl()) { Name = new NameSourceInterval("tickStop") });
			methods.Add(new NativeMethod(new Native_void_tickDelay_double_Impl()) { Name = new NameSourceInterval("tickDelay") }.AddNamelessFormalParameter(DoubleType.Type));

			// class PixelPanel //
			InitNativeMethodsClassPixelPanel();
			// A null Name registers a constructor, which ResolveConstructor finds by passing a
			// null name. PixelImage takes one String image path.
			methods.Add(new NativeMethod(new Native_class_PixelImage_constructor_Impl()) { 
				ClassName = "PixelImage",
				Name = null,
				IsGlobal = false }.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));

			// class V3Panel //
			InitNativeMethodsClassV3Panel();

			// class File //
			InitNativeMethodsClassFile();

			// class FileReader //
			InitNativeMethodsClassFileReader();

			// class FileWriter //
			InitNativeMethodsClassFileWriter();

			// debug methods //
			methods.Add(new NativeMethod(new Native_void_printProcesState_Impl()) { Name = new NameSourceInterval("printProcesState") });
			methods.Add(new NativeMethod(new Native_void_printThreadState_Impl()) { Name = new NameSourceInterval("printThreadState") });
			methods.Add(new NativeMethod(new Native_void_printMethodState_Impl()) { Name = new NameSourceInterval("printMethodState") });
			methods.Add(new NativeMethod(new Native_void_printObjectState_Impl()) { Name = new NameSourceInterval("printObjectState") });
			methods.Add(new NativeMethod(new Native_void_printIds_Impl()) { Name = new NameSourceInterval("printIds") });
		}

		/// <summary>
		/// Runs one native call in its own activation frame. The frame is pushed and a local scope
		/// entered first. For instance calls `this` is then bound, because every implementation
		/// finds its receiver and fields through that variable. Any exception from the
		/// implementation is rethrown as a RuntimeError located at the last user source position.
		/// </summary>
		internal IValue DispatchNativeMethod(EContext context, Instance instance, AbstractMethod method, List<IValue> parameters)
		{
			context.ActivationStack.NewFrame(context, instance, method);
			// The local scope must exist before `this` is added, so that AddLocalVariable puts the
			// variable into this frame and not into the caller's.
			context.ActivationStack.Current.EnterLocalScope();

			// Global functions and static-style calls pass a null instance and get no `this`.
			// Implementations that call GetThisInstance therefore need a receiver.
			if (instance != null)
			{
				// The variable is typed as the receiver's own class and marked final after its
				// value is set, so code in this frame cannot rebind `this`.
				ObjectReferenceVariable thisVariable = new ObjectReferenceVariable(context, instance.Class);
				thisVariable.Name = "this";
				thisVariable.SetValue(context, new ObjectReferenceValue(instance));
				thisVariable.IsFinal = true;

				context.AddLocalVariable(thisVariable);
			}

			IValue result;
			try
			{
				// The method passed in must be a NativeMethod, as every entry ResolveMethod
				// returns wraps one. Parameters arrive already evaluated, in declaration order.
				result = ((NativeMethod)method).InvokeImmediately(context, parameters);
			}
			catch (Exception ex)
			{
				RuntimeError re;
				// A RuntimeError raised by an implementation keeps its own id. Any other exception
				// is wrapped under ErrorId.NotSpecified, with the .NET message added to the text.
				if (ex is RuntimeError)
					re = (RuntimeError)ex;
				else
					re = new RuntimeError(ErrorId.NotSpecified, ex, "(Native: " + ex.Message + ")");

				// Native code has no source text of its own, so the error is pinned to the last
				// location in the user's program that led here.
				re.Error.TextInterval = context.ActivationStack.LastUserSourceLocation();
				throw re;
			}

			// Reached only when the implementation returned normally. The scope is exited before
			// the frame is popped, the reverse of the order in which they were set up.
			context.ActivationStack.Current.ExitLocalScope(context);

			context.ActivationStack.PopFrame();
			return result;
		}

		/// <summary>
		/// Constructors are stored with a null Name, so passing null as the name matches only
		/// constructor entries of theClass. For example, PixelPanel with two int expressions
		/// resolves to the PixelPanel width/height constructor.
		/// </summary>
		internal ResolvedMethod ResolveConstructor(Class theClass, List<IExpression> parameters)
		{
			return ResolveMethod(theClass, null, parameters);
		}

		/// <summary>
		/// Returns the best entry for a class, name and argument list, or null. An exact match
		/// stops the search at once. Otherwise the last compatible entry in list order wins, with
		/// ExactMatch left false so the caller can tell the two cases apart.
		/// </summary>
		internal ResolvedMethod ResolveMethod(Class theClass, NameSourceInterval name, List<IExpression> parameters)
		{
			ResolvedMethod result = null;
			// A null class means a global lookup, and only entries whose ClassName is also null
			// match it.
			string className = theClass != null ? theClass.Name.Text : null;

			foreach (var method in methods)
			{
				if (method.ClassName == className)
				{
					// A name pair matches when both are null (a constructor) or when both are
					// present with equal text. A named lookup never matches a constructor and a
					// constructor lookup never matches a named method.
					if ((method.Name == null && name == null) || (method.Name != null && name != null && method.Name.Text == name.Text))
					{
						// CanHandle decides whether the argument expressions are acceptable,
						// possibly after conversion. CanHandleExact is the stricter test.
						if (method.CanHandle(parameters))
						{
							// A later compatible entry replaces an earlier one, so without an
							// exact match the result is the last compatible overload in `methods`.
							result = new ResolvedMethod(method);

							if (method.CanHandleExact(parameters))
							{
								// Marking the exact match and breaking keeps a later, merely
								// compatible overload from replacing it. For example, print with a
								// double argument stops at the DoubleType entry even though the
								// decimal entry comes after it.
								result.ExactMatch = true;
								break;
							}
						}
					}
				}
			}

			// Null tells the caller that no native method of this class and name accepts these
			// arguments.
			return result;
		}

		/// <summary>
		/// Returns the first native field whose class name and field name both equal the given
		/// ones, or null. Unlike ResolveMethod, this reads theClass.Name and needs a class.
		/// </summary>
		internal ResolvedVariable ResolveVariable(Class theClass, NameSourceInterval name)
		{
			foreach (var variable in variables)
			{
				if (variable.ClassName == theClass.Name.Text && variable.Name == name.Text)
				{
					return new ResolvedVariable(variable);
				}
			}
			return null;
		}

		#region helper implementations
		/// <summary>
		/// Parameter and return type that refers to a class by name only. It is used for String,
		/// Color and PixelImage in the registrations.
		/// </summary>
		private class UnresolvedNativeClassParameter : IType
		{
			private string className;
			internal UnresolvedNativeClassParameter(string className)
			{
				this.className = className;
			}

			public Variable New(EContext context)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Matches another instance of this type with the same class name, or a Class whose
			/// Name.Text equals it. Any other type, including the primitive types, never matches.
			/// </summary>
			public bool Equals(IType other)
			{
				if (other is UnresolvedNativeClassParameter)
					return ((UnresolvedNativeClassParameter)other).className == this.className;
				else if (other is Class)
					return ((Class)other).Name.Text == this.className;
				return false;
			}

			/// <summary>
			/// The same fixed text for every class name, so Text cannot be used to tell two of
			/// these types apart.
			/// </summary>
			public string Text { get { return "unresolved-native-class-parameter"; } }

			public void ToSource(CSContext context)
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Read-side value of ArrayAsClass.length: the array lives in the receiver's NativeState
		/// under "ArrayReferenceValue", and its Length is returned as an int. SetValue throws
		/// NotImplementedException, so assigning to length fails at run time.
		/// </summary>
		private class Native_class_ArrayAsClass_int_length : NativeVariable
		{
			internal override IValue GetValue(EContext context)
			{
				ArrayReferenceValue array = (ArrayReferenceValue)Instance.NativeState["ArrayReferenceValue"];

				return PrimitiveValue.Create(IntegerType.Type, array.Length);
			}

			internal override void SetValue(EContext context, IValue value)
			{
				throw new NotImplementedException();
			}

			internal override IType Type
			{
				get { return IntegerType.Type; }
			}
		}

		/// <summary>
		/// Calls Process.Stop and then returns normally. Whatever Stop does to the running program
		/// happens inside the Process.
		/// </summary>
		private class Native_void_terminate_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				context.Process.Stop();
				return new VoidValue();
			}
		}

		private class Native_double_runtime_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Process.RunTime is returned as a double, taken directly from the Process.
				return PrimitiveValue.Create(DoubleType.Type, context.Process.RunTime);
			}
		}

		private class Native_long_currentTimeMillis_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Milliseconds since 1970-01-01. DateTime subtraction compares ticks only, so the
				// unspecified Kind of the constructed epoch does not shift the result. UtcNow at
				// exactly one second past the epoch gives 1000.
				long millis = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
				return PrimitiveValue.Create(LongType.Type, millis);
			}
		}

		/// <summary>
		/// parameters[0] is the ErrorId name and every later parameter is a detail string. For
		/// example, ("ParameterOutOfBounds", "x", "5") raises ParameterOutOfBounds with details
		/// ["x", "5"].
		/// </summary>
		private class Native_void_throwRuntimeError_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				string errorIdString = ClassUtils.StringReferenceToString(context, parameters[0]);
				// With only the name argument the details array has length 0.
				string[] details = new string[parameters.Count - 1];
				for (int i = 1; i < parameters.Count; i++)
				{
					details[i - 1] = ClassUtils.StringReferenceToString(context, parameters[i]);
				}
				ThrowRuntimeError(errorIdString, details);
				// ThrowRuntimeError always throws, so this return is never reached.
				return new VoidValue();
			}
		}

		/// <summary>
		/// Base for int → int methods. The argument is converted to IntegerType through
		/// TypeUtils.CastValue before unboxing, so the value is an int when cast, and the int
		/// result is wrapped back as an IntegerType value.
		/// </summary>
		private abstract class Native_integer_method_integer_Impl : NativeMethodImplementation
		{
			protected abstract int Execute(EContext context, int value);
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				PrimitiveValue value = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				return PrimitiveValue.Create(IntegerType.Type, Execute(context, (int)value.Value));
			}
		}

		private class Native_class_ArrayAsClass_int_getLength_int : Native_integer_method_integer_Impl
		{
			protected override int Execute(EContext context, int value)
			{
				// The array is taken from the receiver's NativeState, the same key the length
				// field reads.
				Instance instance = GetThisInstance(context);
				ArrayReferenceValue array = (ArrayReferenceValue)instance.NativeState["ArrayReferenceValue"];

				int result;
				// A negative dimension is rejected before GetLength is called. Any exception
				// GetLength throws for a too-large index is reported the same way, as
				// ParameterOutOfBounds with "dimension" and the index.
				if (value < 0)
					ThrowRuntimeError("ParameterOutOfBounds", "dimension", value.ToString());
				try
				{
					result = array.GetLength(context, value);
				}
				catch
				{
					ThrowRuntimeError("ParameterOutOfBounds", "dimension", value.ToString());
					// Only keeps `result` definitely assigned, as ThrowRuntimeError never returns.
					result = -1;
				}
				return result;
			}
		}

		/// <summary>
		/// Base for no-argument methods that return an int computed from the receiver.
		/// </summary>
		private abstract class Native_integer_method_Impl : NativeMethodImplementation
		{
			protected abstract int Execute(EContext context);
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				return PrimitiveValue.Create(IntegerType.Type, Execute(context));
			}
		}

		/// <summary>
		/// Object.hashCode returns the HashCode stored on the Instance, so two distinct objects
		/// give their own stored codes regardless of field contents.
		/// </summary>
		private class Native_class_Object_int_hashCode_Impl : Native_integer_method_Impl
		{
			protected override int Execute(EContext context)
			{
				Instance instance = GetThisInstance(context);
				return instance.HashCode;
			}
		}

		private class Native_void_println_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				ExecutionConsole.I.WriteLine();
				return new VoidValue();
			}
		}

		/// <summary>
		/// Base for no-argument void methods. PrintLine writes seven groups of ten dashes, a
		/// 70-character rule, followed by a newline.
		/// </summary>
		private abstract class Native_void_method_Impl : NativeMethodImplementation
		{
			protected abstract void Execute(EContext context);
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Execute(context);
				return new VoidValue();
			}

			protected void PrintLine()
			{
				for (int i = 0; i < 7; i++)
				{
					ExecutionConsole.I.Write("----------");
				}
				ExecutionConsole.I.WriteLine();
			}
		}

		/// <summary>
		/// The boxed .NET value is written as is, so the console's formatting of that object
		/// decides the text. For example, a double 2.5 reaches the console as a System.Double.
		/// </summary>
		private class Native_void_print_any_type_by_tostring_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				ExecutionConsole.I.Write(parameters[0].Value);
				return new VoidValue();
			}
		}

		private class Native_void_print_bool_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				if ((bool)parameters[0].Value)
					ExecutionConsole.I.Write("true");
				else
					ExecutionConsole.I.Write("false");
				return new VoidValue();
			}
		}

		private class Native_void_print_char_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				ExecutionConsole.I.Write(parameters[0].Value);
				return new VoidValue();
			}
		}

		/// <summary>
		/// A String argument is an object reference, so it is first converted to a .NET string and
		/// then written.
		/// </summary>
		private class Native_void_print_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				string value = ClassUtils.StringReferenceToString(context, parameters[0]);
				ExecutionConsole.I.Write(value);
				return new VoidValue();
			}
		}

		private class Native_void_clear_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				ExecutionConsole.I.Clear();
				return new VoidValue();
			}
		}

		/// <summary>
		/// Base for receiver methods that return a new String object. The .NET result is wrapped by
		/// ClassUtils.CreateStringObject, so every call yields a fresh String instance.
		/// </summary>
		private abstract class Native_String_method_Impl : NativeMethodImplementation
		{
			protected abstract string Execute(EContext context);
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				string result = Execute(context);
				return new ObjectReferenceValue(ClassUtils.CreateStringObject (context, result));
			}
		}

		/// <summary>
		/// Base for one-argument double functions. The argument is first converted to DoubleType,
		/// so a value of another numeric type reaches Execute as a double.
		/// </summary>
		private abstract class Native_double_method_double_Impl : NativeMethodImplementation
		{
			protected abstract double Execute(double value);
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				PrimitiveValue value = (PrimitiveValue)TypeUtils.CastValue(DoubleType.Type, parameters[0]);
				return PrimitiveValue.Create(DoubleType.Type, Execute((double)value.Value));
			}
		}

		/// <summary>
		/// Same as the one-argument base, but the first and second arguments are each converted to
		/// DoubleType and passed to Execute in that order.
		/// </summary>
		private abstract class Native_double_method_double_double_Impl : NativeMethodImplementation
		{
			protected abstract double Execute(double x, double y);
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				PrimitiveValue value = (PrimitiveValue)TypeUtils.CastValue(DoubleType.Type, parameters[0]);
				PrimitiveValue value2 = (PrimitiveValue)TypeUtils.CastValue(DoubleType.Type, parameters[1]);
				return PrimitiveValue.Create(DoubleType.Type, Execute((double)value.Value, (double)value2.Value));
			}
		}

		/// <summary>
		/// Two-int base, used by random(min, max). Both arguments are converted to IntegerType
		/// before unboxing.
		/// </summary>
		private abstract class Native_integer_method_integer_integer_Impl : NativeMethodImplementation
		{
			protected abstract int Execute(int x, int y);
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				PrimitiveValue value = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				PrimitiveValue value2 = (PrimitiveValue)TypeUtils.CastValue (IntegerType.Type, parameters[1]);
				return PrimitiveValue.Create (IntegerType.Type, Execute((int)value.Value, (int)value2.Value));
			}
		}

		/// <summary>
		/// Base for no-argument boolean methods such as File.exists. The receiver is read inside
		/// Execute.
		/// </summary>
		private abstract class Native_boolean_method_Impl : NativeMethodImplementation
		{
			protected abstract bool Execute(EContext context);
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				return PrimitiveValue.Create(BooleanType.Type, Execute(context));
			}
		}

		private class Native_class_String_int_indexOf_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// The receiver and the argument are both turned into .NET strings, then .NET
				// IndexOf gives the first position or -1. For example, "hello".indexOf("l")
				// returns 2, and an empty argument returns 0.
				string thiss = ClassUtils.StringObjectToString(context, GetThisInstance(context));
				string str = ClassUtils.StringReferenceToString(context, parameters[0]);
				int indexOf = thiss.IndexOf(str);
				return PrimitiveValue.Create(IntegerType.Type, indexOf);
			}
		}

		private class Native_class_String_toLowerCase_Impl : Native_String_method_Impl
		{
			protected override string Execute(EContext context)
			{
				string thiss = ClassUtils.StringObjectToString(context, GetThisInstance(context));
				// Invariant-culture conversion, so the result does not depend on the machine's
				// language settings.
				return thiss.ToLowerInvariant();
			}
		}

		private class Native_class_String_toUpperCase_Impl : Native_String_method_Impl
		{
			protected override string Execute(EContext context)
			{
				string thiss = ClassUtils.StringObjectToString(context, GetThisInstance(context));
				return thiss.ToUpperInvariant();
			}
		}

		private class Native_class_String_trim_Impl : Native_String_method_Impl
		{
			protected override string Execute(EContext context)
			{
				string thiss = ClassUtils.StringObjectToString(context, GetThisInstance(context));
				// .NET Trim removes leading and trailing whitespace only. Inner spaces stay.
				return thiss.Trim();
			}
		}

		private class Native_class_String_hashCode_Impl : Native_integer_method_Impl
		{
			protected override int Execute(EContext context)
			{
				string thiss = ClassUtils.StringObjectToString(context, GetThisInstance(context));
				// Uses the .NET string hash of the text, so equal Strings give equal codes within
				// one run even when they are different objects. This differs from Object.hashCode,
				// which uses the instance's stored code.
				return thiss.GetHashCode();
			}
		}

		private class Native_double_sin_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				return Math.Sin(value);
			}
		}

		private class Native_double_asin_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				// Inputs outside [-1, 1] raise ParameterOutOfBounds instead of returning NaN the way
				// Math.Asin would.
				if (Math.Abs(value) > 1.0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "x", value);
				return Math.Asin(value);
			}
		}

		private class Native_double_sinh_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				return Math.Sinh(value);
			}
		}

		private class Native_double_cos_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				return Math.Cos(value);
			}
		}

		private class Native_double_acos_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				// Inputs outside [-1, 1] raise ParameterOutOfBounds instead of returning NaN the way
				// Math.Acos would.
				if (Math.Abs(value) > 1.0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "x", value);
				return Math.Acos(value);
			}
		}

		private class Native_double_cosh_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				return Math.Cosh(value);
			}
		}

		private class Native_double_tan_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				return Math.Tan(value);
			}
		}

		private class Native_double_atan_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				return Math.Atan(value);
			}
		}

		private class Native_double_atan2_double_double_Impl : Native_double_method_double_double_Impl
		{
			protected override double Execute(double x, double y)
			{
				// System.Math.Atan2 treats its first argument as the y coordinate, and the
				// language arguments are passed in their given order. So atan2(1, 0) returns π/2.
				return Math.Atan2(x, y);
			}
		}

		private class Native_double_tanh_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				return Math.Tanh(value);
			}
		}

		private class Native_double_sqrt_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				// Zero is allowed and returns 0. Any negative value raises CannotTakeSquareRootOf
				// carrying that value instead of returning NaN.
				if (value < 0)
					throw new RuntimeError(ErrorId.CannotTakeSquareRootOf, value);
				return Math.Sqrt(value);
			}
		}

		private class Native_double_exp_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				return Math.Exp(value);
			}
		}

		private class Native_double_log_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				// Zero is rejected along with negatives, so log(0) raises ParameterOutOfBounds for
				// "x" instead of returning negative infinity.
				if (value <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "x", value);
				return Math.Log(value);
			}
		}

		private class Native_double_log10_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				// Same domain rule as log: only strictly positive arguments reach Math.Log10. For
				// example, log10(1000) returns 3.
				if (value <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "x", value);
				return Math.Log10(value);
			}
		}

		private class Native_double_pow_double_double_Impl : Native_double_method_double_double_Impl
		{
			protected override double Execute(double x, double y)
			{
				return Math.Pow(x, y);
			}
		}

		private class Native_double_ceil_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				// Rounds toward positive infinity: 2.1 → 3 and -2.1 → -2. The result stays a
				// double.
				return Math.Ceiling(value);
			}
		}

		private class Native_double_floor_double_Impl : Native_double_method_double_Impl
		{
			protected override double Execute(double value)
			{
				// Rounds toward negative infinity: 2.9 → 2 and -2.1 → -3.
				return Math.Floor(value);
			}
		}

		private class Native_int_round_double_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				double value = (double)TypeUtils.CastValue(DoubleType.Type, parameters[0]).Value;
				// Math.Round without a mode rounds halves to the nearest even number, so
				// round(2.5) is 2 and round(3.5) is 4. The result is then narrowed to int.
				return PrimitiveValue.Create(IntegerType.Type, (int)Math.Round(value));
			}
		}

		private class Native_double_round_double_int_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				double value = (double)TypeUtils.CastValue(DoubleType.Type, parameters[0]).Value;
				// For example, round(3.14159, 2) passes the range check and returns 3.14.
				int digits = (int)TypeUtils.CastValue(IntegerType.Type, parameters[1]).Value;
				// Math.Round accepts only 0 to 15 fractional digits. The range is checked here so
				// that it shows up as a ParameterOutOfBounds.
				if (0 <= digits && digits <= 15)
					return PrimitiveValue.Create(DoubleType.Type, Math.Round(value, digits));
				else
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "digits", digits);
			}
		}

		/// <summary>
		/// Builds a .NET custom numeric format string and applies it with string.Format, so
		/// separators follow the current culture. format(1234.5, 3, 2, true) builds "{0:#,000.00}"
		/// and gives "1,234.50" under a comma culture.
		/// </summary>
		private class Native_string_format_double_int_int_bool_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				double value = (double)TypeUtils.CastValue(DoubleType.Type, parameters[0]).Value;
				int pre = (int)TypeUtils.CastValue(IntegerType.Type, parameters[1]).Value;
				int post = (int)TypeUtils.CastValue(IntegerType.Type, parameters[2]).Value;
				// The flag is unboxed directly rather than converted, so it must already be a
				// boolean value.
				bool thousands = (bool)parameters[3].Value;
				// Only `pre` is range-checked. The sign of `post` chooses between required and
				// optional fraction digits.
				if (pre < 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "pre", pre);

				StringBuilder format = new StringBuilder();
				format.Append("{0:");
				if (thousands)
					format.Append("#,");
				// With pre 0 the integer part uses "#", so a zero integer part prints nothing.
				// format(0.5, 0, 2, false) gives ".50".
				if (pre == 0)
					format.Append("#");
				else
					format.Append(Common.Text.CreateSequence("0", pre));
				// post 0 adds no fraction part, so the value is rounded to a whole number.
				if (post != 0)
				{
					format.Append(".");
					// A positive post gives required "0" digits, so format(1.5, 1, 3, false) gives
					// "1.500". A negative post gives optional "#" digits, so format(1.5, 1, -3,
					// false) gives "1.5".
					bool zero = post > 0;
					post = Math.Abs(post);
					if (zero)
						format.Append(Common.Text.CreateSequence("0", post));
					else
						format.Append(Common.Text.CreateSequence("#", post));
				}
				format.Append("}");
				Instance formattedString = ClassUtils.CreateStringObject(context, string.Format(format.ToString(), value));
				return new ObjectReferenceValue(formattedString);
			}
		}

		/// <summary>
		/// One generator is shared by every random method. Native_void_seed_integer_Impl replaces
		/// it, which makes the later sequence repeatable.
		/// </summary>
		private static Random rnd = new Random();

		private class Native_double_random_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Returns a double in [0, 1).
				return PrimitiveValue.Create(DoubleType.Type, rnd.NextDouble());
			}
		}

		private class Native_integer_random_integer_Impl : Native_integer_method_integer_Impl
		{
			protected override int Execute(EContext context, int max)
			{
				// Results fall in 0 to max-1, so random(6) gives 0 to 5. Zero or negative max is
				// rejected, as Random.Next would return 0 or throw for these.
				if (max <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "max", max);
				return rnd.Next(max);
			}
		}

		private class Native_integer_random_integer_integer_Impl : Native_integer_method_integer_integer_Impl
		{
			protected override int Execute(int min, int max)
			{
				// min must be non-negative and strictly below max. The result falls in min to
				// max-1, so random(1, 7) gives 1 to 6.
				if (min < 0 || min >= max)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "min", min);
				if (max <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "max", max);
				return rnd.Next(min, max);
			}
		}

		private class Native_void_seed_integer_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Replaces the shared generator, so the same seed yields the same sequence of
				// later random calls. The argument is unboxed directly as an int.
				rnd = new Random((int)parameters[0].Value);
				return new VoidValue();
			}
		}

		/// <summary>
		/// Reads the receiver's six int fields as a local time and returns milliseconds since
		/// 1970-01-01 UTC. Month and date are 1-based, as the DateTime constructor requires.
		/// Out-of-range fields make it throw, and DispatchNativeMethod reports that as
		/// NotSpecified.
		/// </summary>
		private class Native_long_getTime_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				int year = (int)GetVariableValue(context, "year").Value;
				int month = (int)GetVariableValue(context, "month").Value;
				int date = (int)GetVariableValue(context, "date").Value;
				int hours = (int)GetVariableValue(context, "hours").Value;
				int minutes = (int)GetVariableValue(context, "minutes").Value;
				int seconds = (int)GetVariableValue(context, "seconds").Value;
				DateTime dateTime = new DateTime(year, month, date, hours, minutes, seconds, DateTimeKind.Local);
				// ToUniversalTime applies the local zone offset before subtracting the UTC epoch.
				// For example, midnight on 1970-01-01 in a UTC+1 zone gives -3600000.
				long millis = (long)(dateTime.ToUniversalTime() - Jan1st1970).TotalMilliseconds;
				return PrimitiveValue.Create(LongType.Type, millis);
			}
		}

		private class Native_void_setTime_long_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Inverse of getTime: milliseconds since the UTC epoch become local-time fields.
				// Any sub-second part is lost because only whole seconds are stored, so
				// setTime(1500) then getTime() gives 1000 in a UTC zone.
				long millis = (long)parameters[0].Value;
				TimeSpan timeSpan = TimeSpan.FromMilliseconds (millis);
				DateTime datetime = (Jan1st1970 + timeSpan).ToLocalTime();
				SetVariableValue(context, "year", datetime.Year);
				SetVariableValue(context, "month", datetime.Month);
				SetVariableValue(context, "date", datetime.Day);
				SetVariableValue(context, "hours", datetime.Hour);
				SetVariableValue(context, "minutes", datetime.Minute);
				SetVariableValue(context, "seconds", datetime.Second);
				return new VoidValue();
			}
		}

		/// <summary>
		/// Kind is Utc so that ToLocalTime in setTime and the subtraction in getTime both treat it
		/// as the UTC epoch.
		/// </summary>
		private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private class Native_void_tickStart_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				if (context.Process != null)
					context.Process.StartTickEvents();
				return new VoidValue();
			}
		}

		private class Native_void_tickStop_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				if (context.Process != null)
					context.Process.StopTickEvents();
				return new VoidValue();
			}
		}

		private class Native_void_tickDelay_double_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// The delay is given in seconds and must be positive.
				PrimitiveValue secs = (PrimitiveValue)TypeUtils.CastValue(DoubleType.Type, parameters[0]);
				double secsd = (double)secs.Value;
				if (secsd <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "secs", secsd);
				// Truncated to whole milliseconds: 0.25 becomes 250, and 0.0004 becomes 0 even
				// though it passed the positive check.
				int ms = (int)(secsd*1000.0);
				if (context.Process != null)
					context.Process.SetTickDelay(ms);
				return new VoidValue();
			}
		}

		private class Native_class_Thread_void_start_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// The receiver's own `this` variable and the method name "run" are handed to the
				// process, which runs that method on a new thread. start itself returns without
				// waiting.
				context.Process.DispatchMethodCallInNewThread(GetThisVariable(context), "run");
				return new VoidValue();
			}
		}

		/// <summary>
		/// Validates width and height before anything is stored, so a rejected size leaves the
		/// fields unset and no panel open. It then sets width, height and yIsDown (true) on the
		/// receiver and opens a window keyed by the instance Id, which every later PixelPanel call
		/// passes back.
		/// </summary>
		private class Native_class_PixelPanel_constructor_integer_integer_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Variable thisVariable = GetThisVariable(context);
				Instance thiss = GetThisInstance(context);
				PrimitiveValue widthObj = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				PrimitiveValue heightObj = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[1]);
				if ((int)widthObj.Value <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "width", widthObj.Value);
				if ((int)heightObj.Value <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "height", heightObj.Value);
				SetVariableValue(context, "width", widthObj);
				SetVariableValue(context, "height", heightObj);
				// yIsDown starts true. flipY toggles it, and drawImage reads it to decide which
				// way image rows go.
				SetVariableValue(context, "yIsDown", PrimitiveValue.Create(BooleanType.Type, true));
				context.Process.UpKeepAlive();
				ServiceLocator.I.Get<ExecutionPixelPanel>().Open(thiss.Id, thisVariable, context.Process, (int)widthObj.Value, (int)heightObj.Value);
				return new VoidValue();
			}
		}

		private class Native_class_PixelPanel_void_setTitle_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				string title = ClassUtils.CallToString(context, parameters[0]);
				ServiceLocator.I.Get<ExecutionPixelPanel>().SetTitle(thiss.Id, title);
				return new VoidValue();
			}
		}

		private class Native_class_PixelPanel_void_flipY_void_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Toggles the receiver's yIsDown field and tells the panel to flip as well, so the
				// field and the window stay in step.
				Instance thiss = GetThisInstance(context);
				IValue yIsDownV = GetVariableValue(context, "yIsDown");
				IValue newYIsDownV = PrimitiveValue.Create(BooleanType.Type, !(bool)yIsDownV.Value);
				SetVariableValue(context, "yIsDown", newYIsDownV);
				// update panel
				ServiceLocator.I.Get<ExecutionPixelPanel>().FlipY(thiss.Id);
				return new VoidValue();
			}
		}

		private class Native_class_PixelPanel_void_drawPixel_integer_integer_color_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				PrimitiveValue xValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				PrimitiveValue yValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[1]);
				// A Color argument is read through its r, g and b fields by name. Each must hold
				// an int value for these casts.
				int r = (int)GetInstanceVariableValue(context, parameters[2], "r");
				int g = (int)GetInstanceVariableValue(context, parameters[2], "g");
				int b = (int)GetInstanceVariableValue(context, parameters[2], "b");
				PixelColor color = new PixelColor(r, g, b);
				ServiceLocator.I.Get<ExecutionPixelPanel>().DrawPixel(thiss.Id, (int)xValueP.Value, (int)yValueP.Value, color);
				return new VoidValue();
			}
		}

		private class Native_class_PixelPanel_void_drawLine_int_int_int_int_color_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				PrimitiveValue x1ValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				PrimitiveValue y1ValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[1]);
				PrimitiveValue x2ValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[2]);
				PrimitiveValue y2ValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[3]);
				int r = (int)GetInstanceVariableValue(context, parameters[4], "r");
				int g = (int)GetInstanceVariableValue(context, parameters[4], "g");
				int b = (int)GetInstanceVariableValue(context, parameters[4], "b");
				PixelColor color = new PixelColor(r, g, b);
				ServiceLocator.I.Get<ExecutionPixelPanel>().DrawLine(thiss.Id, (int)x1ValueP.Value, (int)y1ValueP.Value, (int)x2ValueP.Value, (int)y2ValueP.Value, color);
				return new VoidValue();
			}
		}

		private class Native_class_PixelPanel_void_drawRectangle_int_int_int_int_color_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				PrimitiveValue xValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				PrimitiveValue yValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[1]);
				PrimitiveValue wValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[2]);
				PrimitiveValue hValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[3]);
				int r = (int)GetInstanceVariableValue(context, parameters[4], "r");
				int g = (int)GetInstanceVariableValue(context, parameters[4], "g");
				int b = (int)GetInstanceVariableValue(context, parameters[4], "b");
				PixelColor color = new PixelColor(r, g, b);
				ServiceLocator.I.Get<ExecutionPixelPanel>().DrawRectangle(thiss.Id, (int)xValueP.Value, (int)yValueP.Value, (int)wValueP.Value, (int)hValueP.Value, color);
				return new VoidValue();
			}
		}

		/// <summary>
		/// Copies a PixelImage onto the panel pixel by pixel. The pixels array is indexed [x][y],
		/// and null entries, which the PixelImage constructor leaves for fully transparent pixels,
		/// are skipped. Rows go down from y when yIsDown is true and up otherwise. At (10, 20) with
		/// yIsDown false, image pixel (2, 3) lands at (12, 17).
		/// </summary>
		private class Native_class_PixelPanel_void_drawImage_int_int_PixelImage_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				ExecutionPixelPanel panel = ServiceLocator.I.Get<ExecutionPixelPanel>();
				PrimitiveValue xValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				PrimitiveValue yValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[1]);
				int x = (int)xValueP.Value;
				int y = (int)yValueP.Value;
				// yIsDown is resolved through the current context, which reaches the receiver
				// panel's field via `this`.
				IValue yIsDownV = GetVariableValue(context, "yIsDown");
				bool yIsDown = (bool)yIsDownV.Value;

				Variable pixelsVariable = GetInstanceVariable(parameters[2], "pixels");
				ArrayReferenceValue pixels2d = (ArrayReferenceValue)pixelsVariable.GetValue(context);
				Variable[] columns = pixels2d.VariableArray;
				for (int dx = 0; dx < columns.Length; dx++)
				{
					ArrayReferenceValue pixels2dY = (ArrayReferenceValue)columns[dx].GetValue(context);
					Variable[] column = pixels2dY.VariableArray;
					for (int dy = 0; dy < column.Length; dy++)
					{
						IValue colorV = column[dy].GetValue(context);
						if (colorV is NullReferenceValue)
							continue;
						int r = (int)GetInstanceVariableValue(context, colorV, "r");
						int g = (int)GetInstanceVariableValue(context, colorV, "g");
						int b = (int)GetInstanceVariableValue(context, colorV, "b");
						PixelColor color = new PixelColor(r, g, b);
						// Each pixel is sent to the panel as a separate DrawPixel call.
						panel.DrawPixel(thiss.Id, x + dx, yIsDown ? y + dy : y - dy, color);
					}
				}

				return new VoidValue();
			}
		}

		private class Native_class_PixelPanel_void_fillRectangle_int_int_int_int_color_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				PrimitiveValue xValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				PrimitiveValue yValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[1]);
				PrimitiveValue wValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[2]);
				PrimitiveValue hValueP = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[3]);
				int r = (int)GetInstanceVariableValue(context, parameters[4], "r");
				int g = (int)GetInstanceVariableValue(context, parameters[4], "g");
				int b = (int)GetInstanceVariableValue(context, parameters[4], "b");
				PixelColor color = new PixelColor(r, g, b);
				ServiceLocator.I.Get<ExecutionPixelPanel>().FillRectangle(thiss.Id, (int)xValueP.Value, (int)yValueP.Value, (int)wValueP.Value, (int)hValueP.Value, color);
				return new VoidValue();
			}
		}

		private class Native_class_PixelPanel_void_clear_Color_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				int r = (int)GetInstanceVariableValue(context, parameters[0], "r");
				int g = (int)GetInstanceVariableValue(context, parameters[0], "g");
				int b = (int)GetInstanceVariableValue(context, parameters[0], "b");
				PixelColor color = new PixelColor(r, g, b);
				ServiceLocator.I.Get<ExecutionPixelPanel>().Clear(thiss.Id, color);
				return new VoidValue();
			}
		}

		private class Native_class_PixelPanel_void_updatePixels_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				ServiceLocator.I.Get<ExecutionPixelPanel>().Update(thiss.Id);
				return new VoidValue();
			}
		}

		private class Native_class_PixelImage_constructor_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Loads an image file into a width×height Color array on the receiver's pixels
				// field.
				string path = ClassUtils.StringReferenceToString(context, parameters[0]);
				// Backslashes become the platform's separator. A path that is not rooted counts as
				// relative and is resolved against the program's base directory.
				path = path.Replace ('\\', System.IO.Path.DirectorySeparatorChar);
				if (!System.IO.Path.IsPathRooted(path))
				{
					path = System.IO.Path.Combine(context.Process.ProgramBasePath, path);
				}
				// The existence check runs on the resolved path, and the error carries that full
				// path rather than the text the program passed.
				if (!File.Exists(path))
					throw new RuntimeError(ErrorId.FileNotFoundException, path);

				Bitmap bmp;
				try
				{
					// Bitmap construction failures are mapped by kind: ArgumentException becomes
					// ImageFileFormatNotSupported and IOException becomes IOException. Other
					// exceptions reach DispatchNativeMethod's general wrapping.
					bmp = new Bitmap(path);
				}
				catch (ArgumentException)
				{
					throw new RuntimeError(ErrorId.ImageFileFormatNotSupported);
				}
				catch (IOException)
				{
					throw new RuntimeError(ErrorId.IOException);
				}

				IType colorType = context.Process.ResolveClass("Color");
				// Width is added before height, so the outer array index is x and each inner array
				// is one column. drawImage walks the array in the same order.
				List<int> bounds = new List<int>();
				bounds.Add(bmp.Width);
				bounds.Add(bmp.Height);
				ArrayReferenceValue pixels2d = new ArrayReferenceValue(context, colorType, bounds);
				Variable[] columns = pixels2d.VariableArray;
				for (int px = 0; px < columns.Length; px++)
				{
					ArrayReferenceValue pixels2dY = (ArrayReferenceValue)columns[px].GetValue(context);
					Variable[] column = pixels2dY.VariableArray;
					for (int py = 0; py < column.Length; py++)
					{
						Variable pixelV = column[py];
						Color color = bmp.GetPixel(px, py);
						// Any alpha above zero produces an opaque Color, because only r, g and b
						// are kept. Pixels with alpha 0 are left untouched.
						if (color.A > 0)
						{
							Instance colorObj = ClassUtils.CreateObject(context, "Color", (int)color.R, (int)color.G, (int)color.B);
							pixelV.SetValue(context, new ObjectReferenceValue (colorObj));
						}
					}
				}
				// The fully built array is assigned to the receiver's pixels field in one step,
				// after every Color has been set.
				SetVariableValue(context, "pixels", pixels2d);

				bmp.Dispose();
				return new VoidValue();
			}
		}

		/// <summary>
		/// Same size checks as PixelPanel. Open receives no instance Id, and V3Panel setTitle
		/// likewise passes none.
		/// </summary>
		private class Native_class_V3Panel_constructor_integer_integer_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				PrimitiveValue widthObj = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[0]);
				PrimitiveValue heightObj = (PrimitiveValue)TypeUtils.CastValue(IntegerType.Type, parameters[1]);
				if ((int)widthObj.Value <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "width", widthObj.Value);
				if ((int)heightObj.Value <= 0)
					throw new RuntimeError(ErrorId.ParameterOutOfBounds, "height", heightObj.Value);
				SetVariableValue(context, "width", widthObj);
				SetVariableValue(context, "height", heightObj);
				context.Process.UpKeepAlive();
				ServiceLocator.I.Get<ExecutionV3Panel>().Open((int)widthObj.Value, (int)heightObj.Value);
				return new VoidValue();
			}
		}

		private class Native_class_V3Panel_void_setTitle_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				string title = ClassUtils.CallToString(context, parameters[0]);
				ServiceLocator.I.Get<ExecutionV3Panel>().SetTitle(title);
				return new VoidValue();
			}
		}

		private class Native_class_File_constructor_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				GetThisInstance(context);
				// The path argument is stored unchanged in the receiver's path field. Unlike
				// PixelImage, no separator rewriting or base-directory resolution is done.
				SetVariableValue(context, "path", parameters[0]);
				return new VoidValue();
			}
		}

		private class Native_class_File_boolean_delete_Impl : Native_boolean_method_Impl
		{
			/// <summary>
			/// Returns true only when the file existed and was deleted, and false when it was
			/// missing. Any exception, including one from reading the path field, becomes
			/// IOException.
			/// </summary>
			protected override bool Execute(EContext context)
			{
				try
				{
					string path = ClassUtils.StringReferenceToString(context, GetVariableValue(context, "path"));
					if (File.Exists(path))
					{
						File.Delete(path);
						return true;
					}
					return false;
				}
				catch
				{
					throw new RuntimeError(ErrorId.IOException);
				}
			}
		}

		private class Native_class_File_boolean_exists_Impl : Native_boolean_method_Impl
		{
			protected override bool Execute(EContext context)
			{
				try
				{
					// The path is used as stored, so a relative path is resolved by .NET against
					// the process's current directory.
					string path = ClassUtils.StringReferenceToString(context, GetVariableValue(context, "path"));
					return File.Exists(path);
				}
				catch
				{
					throw new RuntimeError(ErrorId.IOException);
				}
			}
		}

		private class Native_class_File_boolean_touch_Impl : Native_boolean_method_Impl
		{
			/// <summary>
			/// An existing file gets its last access time set to now, and a missing file is created
			/// empty. Unlike delete and exists, any failure returns false instead of raising an
			/// error.
			/// </summary>
			protected override bool Execute(EContext context)
			{
				try
				{
					string path = ClassUtils.StringReferenceToString(context, GetVariableValue(context, "path"));
					if (File.Exists(path))
						File.SetLastAccessTime(path, DateTime.Now);
                    else
                        using (new FileStream(path, FileMode.Create, FileAccess.Write)) { }
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		private class Native_class_FileReader_constructor_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				string path = ClassUtils.StringReferenceToString(context, parameters[0]);
				// The path is recorded in NativeState before the existence check, so it is stored
				// even when the constructor then fails.
				thiss.NativeState["path"] = path;

				// A missing file raises FileNotFoundException. Any other open failure raises
				// CouldNotOpenFile.
				if (!File.Exists(path))
					throw new RuntimeError(ErrorId.FileNotFoundException, path);

				try
				{
					FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
					var reader = new StreamReader(stream);
					// The StreamReader is stored under "reader", the key read, readLine,
					// readToEnd, eof and close all use. Closing the reader also closes the
					// underlying FileStream.
					thiss.NativeState["reader"] = reader;
				}
				catch
				{
					// Any failure opening the file, such as a permissions problem, is reported as
					// CouldNotOpenFile with the path.
					throw new RuntimeError(ErrorId.CouldNotOpenFile, path);
				}
				return new VoidValue();
			}
		}

		private class Native_class_FileReader_char_read_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				StreamReader reader = (StreamReader)thiss.NativeState["reader"];
				int b;
				try
				{
					// Reads one character. -1 marks the end of the stream and becomes
					// CannotReadBeyondEOF. A reader that was already closed throws
					// ObjectDisposedException, which becomes CannotReadFromClosedFile.
					b = reader.Read();
				}
				catch (ObjectDisposedException)
				{
					throw new RuntimeError(ErrorId.CannotReadFromClosedFile);
				}
				catch (IOException)
				{
					throw new RuntimeError(ErrorId.IOException);
				}
				if (b == -1)
					throw new RuntimeError(ErrorId.CannotReadBeyondEOF);
				char c = (char)b;
				return PrimitiveValue.Create(CharacterType.Type, c);
			}
		}

		private class Native_class_FileReader_String_readLine_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				StreamReader reader = (StreamReader)thiss.NativeState["reader"];
				string line;
				try
				{
					// ReadLine strips the line terminator and returns null at the end, which
					// becomes CannotReadBeyondEOF. Programs check eof() before each readLine.
					line = reader.ReadLine();
				}
				catch (ObjectDisposedException)
				{
					throw new RuntimeError(ErrorId.CannotReadFromClosedFile);
				}
				catch (IOException)
				{
					throw new RuntimeError(ErrorId.IOException);
				}
				if (line == null)
					throw new RuntimeError(ErrorId.CannotReadBeyondEOF);
				return new ObjectReferenceValue(ClassUtils.CreateStringObject(context, line));
			}
		}

		private class Native_class_FileReader_String_readToEnd_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				StreamReader reader = (StreamReader)thiss.NativeState["reader"];
				string rest;
				try
				{
					// Unlike read and readLine, reaching the end is not an error here: at end of
					// file this returns an empty String.
					rest = reader.ReadToEnd();
				}
				catch (ObjectDisposedException)
				{
					throw new RuntimeError(ErrorId.CannotReadFromClosedFile);
				}
				catch (IOException)
				{
					throw new RuntimeError(ErrorId.IOException);
				}
				return new ObjectReferenceValue(ClassUtils.CreateStringObject(context, rest));
			}
		}

		private class Native_class_FileReader_boolean_eof_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				StreamReader reader = (StreamReader)thiss.NativeState["reader"];
				bool eof;
				try
				{
					// EndOfStream is true once no characters remain. Only the closed-reader case
					// is translated, and other exceptions reach DispatchNativeMethod's general
					// wrapping.
					eof = reader.EndOfStream;
				}
				catch (ObjectDisposedException)
				{
					throw new RuntimeError(ErrorId.CannotReadFromClosedFile);
				}
				return PrimitiveValue.Create(BooleanType.Type, eof);
			}
		}

		private class Native_class_FileReader_void_close_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				StreamReader reader = (StreamReader)thiss.NativeState["reader"];
				// After Close, the other FileReader methods hit ObjectDisposedException and raise
				// CannotReadFromClosedFile.
				reader.Close();
				return new VoidValue();
			}
		}

		private class Native_class_FileWriter_constructor_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Both FileWriter constructors share OpenFile, which tells them apart by parameter
				// count.
				OpenFile(context, parameters);
				return new VoidValue();
			}
		}

		private class Native_class_FileWriter_constructor_String_boolean_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				OpenFile(context, parameters);
				return new VoidValue();
			}
		}

		private class Native_class_FileWriter_void_write_char_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// The argument is unboxed directly, so it must already be a char value.
				PrimitiveValue chara = (PrimitiveValue)parameters[0];
				char c = (char)chara.Value;
				WriteToFile(context, c.ToString());
				return new VoidValue();
			}
		}

		private class Native_class_FileWriter_void_write_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				string text = ClassUtils.StringReferenceToString(context, parameters[0]);
				WriteToFile(context, text);
				return new VoidValue();
			}
		}

		private class Native_class_FileWriter_void_writeLine_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				// Environment.NewLine is "\r\n" on Windows and "\n" elsewhere, so files written on
				// different platforms differ.
				WriteToFile(context, Environment.NewLine);
				return new VoidValue();
			}
		}

		private class Native_class_FileWriter_void_writeLine_String_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				string text = ClassUtils.StringReferenceToString(context, parameters[0]);
				WriteToFile(context, text);
				// Two separate writes. If the second fails, the text is already in the writer.
				WriteToFile(context, Environment.NewLine);
				return new VoidValue();
			}
		}

		private class Native_class_FileWriter_void_close_Impl : NativeMethodImplementation
		{
			public IValue InvokeImmediately(EContext context, List<IValue> parameters)
			{
				Instance thiss = GetThisInstance(context);
				StreamWriter writer = (StreamWriter)thiss.NativeState["writer"];
				// StreamWriter buffers text, so written content is guaranteed to reach the file
				// only once close runs. Later writes raise CannotWriteToClosedFile.
				writer.Close();
				return new VoidValue();
			}
		}

		/// <summary>
		/// Opens the receiver's writer from the path argument and an optional append flag.
		/// FileMode.Create truncates an existing file, and FileMode.Append keeps its contents and
		/// creates it when missing. Any open failure becomes CouldNotOpenFile with the path.
		/// </summary>
		private static void OpenFile(EContext context, List<IValue> parameters)
		{
			Instance thiss = GetThisInstance(context);
			string path = ClassUtils.StringReferenceToString(context, parameters[0]);
			thiss.NativeState["path"] = path;

			bool append;
			// Only the two-argument constructor passes the flag. With one argument the file is
			// always truncated.
			if (parameters.Count > 1)
			{
				PrimitiveValue appendP = (PrimitiveValue)parameters[1];
				append = (bool)appendP.Value;
			}
			else
				append = false;

			try
			{
				FileStream stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
				var writer = new StreamWriter(stream);
				// Stored under "writer", which WriteToFile and close read back.
				thiss.NativeState["writer"] = writer;
			}
			catch
			{
				throw new RuntimeError(ErrorId.CouldNotOpenFile, path);
			}
		}

		/// <summary>
		/// Shared by every write method. It looks up the receiver's StreamWriter and maps a closed
		/// writer to CannotWriteToClosedFile and I/O failures to IOException.
		/// </summary>
		private static void WriteToFile(EContext context, string text)
		{
			Instance thiss = GetThisInstance(context);
			StreamWriter writer = (StreamWriter)thiss.NativeState["writer"];

			try
			{
				writer.Write(text);
			}
			catch (ObjectDisposedException)
			{
				throw new RuntimeError(ErrorId.CannotWriteToClosedFile);
			}
			catch (IOException)
			{
				throw new RuntimeError(ErrorId.IOException);
			}
		}
		#endregion

		/// <summary>
		/// Object.hashCode is registered with no parameters.
		/// </summary>
		private void InitNativeMethodsClassObject()
		{
			// hashCode //
			methods.Add(new NativeMethod(new Native_class_Object_int_hashCode_Impl())
			{
				ClassName = "Object",
				Name = new NameSourceInterval("hashCode"),
				ReturnType = IntegerType.Type,
				IsGlobal = false
			});
		}

		/// <summary>
		/// String instance methods. IsGlobal false and ClassName "String" mean ResolveMethod finds
		/// them only when the lookup class is named String.
		/// </summary>
		private void InitNativeMethodsClassString()
		{
			// indexOf //
			methods.Add(new NativeMethod(new Native_class_String_int_indexOf_String_Impl())
			{
				ClassName = "String",
				Name = new NameSourceInterval("indexOf"),
				ReturnType = IntegerType.Type,
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));

			// toLowerCase //
			methods.Add(new NativeMethod(new Native_class_String_toLowerCase_Impl())
			{
				ClassName = "String",
				Name = new NameSourceInterval("toLowerCase"),
				ReturnType = new UnresolvedNativeClassParameter("String"),
				IsGlobal = false
			});

			// toUpperCase //
			methods.Add(new NativeMethod(new Native_class_String_toUpperCase_Impl())
			{
				ClassName = "String",
				Name = new NameSourceInterval("toUpperCase"),
				ReturnType = new UnresolvedNativeClassParameter("String"),
				IsGlobal = false
			});

			// trim //
			methods.Add(new NativeMethod(new Native_class_String_trim_Impl())
			{
				ClassName = "String",
				Name = new NameSourceInterval("trim"),
				ReturnType = new UnresolvedNativeClassParameter("String"),
				IsGlobal = false
			});

			// hashCode //
			methods.Add(new NativeMethod(new Native_class_String_hashCode_Impl())
			{
				ClassName = "String",
				Name = new NameSourceInterval("hashCode"),
				ReturnType = IntegerType.Type,
				IsGlobal = false
			});
		}

		private void InitNativeMethodsClassThread()
		{
			// Thread.start has no parameters and no return type.
			methods.Add(new NativeMethod(new Native_class_Thread_void_start_Impl())
			{
				ClassName = "Thread",
				Name = new NameSourceInterval("start"),
				IsGlobal = false
			});
		}

		/// <summary>
		/// PixelPanel constructor and drawing methods. Color and PixelImage parameters are matched
		/// by class name through UnresolvedNativeClassParameter.
		/// </summary>
		private void InitNativeMethodsClassPixelPanel()
		{
			methods.Add(new NativeMethod(new Native_class_PixelPanel_constructor_integer_integer_Impl())
			{
				ClassName = "PixelPanel",
				Name = null, // constructor
				IsGlobal = false
			}.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type));

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_setTitle_String_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("setTitle"),
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_flipY_void_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("flipY"),
				IsGlobal = false
			});

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_drawPixel_integer_integer_color_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("drawPixel"),
				IsGlobal = false
			}.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("Color")));

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_drawLine_int_int_int_int_color_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("drawLine"),
				IsGlobal = false
			}.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("Color")));

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_drawRectangle_int_int_int_int_color_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("drawRectangle"),
				IsGlobal = false
			}.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("Color")));

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_fillRectangle_int_int_int_int_color_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("fillRectangle"),
				IsGlobal = false
			}.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("Color")));

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_drawImage_int_int_PixelImage_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("drawImage"),
				IsGlobal = false
			}.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("PixelImage")));

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_clear_Color_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("clear"),
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("Color")));

			methods.Add(new NativeMethod(new Native_class_PixelPanel_void_updatePixels_Impl())
			{
				ClassName = "PixelPanel",
				Name = new NameSourceInterval("updatePixels"),
				IsGlobal = false
			});
		}

		/// <summary>
		/// V3Panel has a width/height constructor and setTitle.
		/// </summary>
		private void InitNativeMethodsClassV3Panel()
		{
			methods.Add(new NativeMethod(new Native_class_V3Panel_constructor_integer_integer_Impl())
			{
				ClassName = "V3Panel",
				Name = null, // constructor
				IsGlobal = false
			}.AddNamelessFormalParameter(IntegerType.Type)
				.AddNamelessFormalParameter(IntegerType.Type));

			methods.Add(new NativeMethod(new Native_class_V3Panel_void_setTitle_String_Impl())
			{
				ClassName = "V3Panel",
				Name = new NameSourceInterval("setTitle"),
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));
		}

		/// <summary>
		/// The File constructor stores a path, and delete, exists and touch each return a boolean
		/// computed from that path.
		/// </summary>
		private void InitNativeMethodsClassFile()
		{
			methods.Add(new NativeMethod(new Native_class_File_constructor_String_Impl())
			{
				ClassName = "File",
				Name = null, // constructor
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));

			methods.Add(new NativeMethod(new Native_class_File_boolean_delete_Impl())
			{
				ClassName = "File",
				Name = new NameSourceInterval("delete"),
				ReturnType = BooleanType.Type,
				IsGlobal = false
			});

			methods.Add(new NativeMethod(new Native_class_File_boolean_exists_Impl())
			{
				ClassName = "File",
				Name = new NameSourceInterval("exists"),
				ReturnType = BooleanType.Type,
				IsGlobal = false
			});

			methods.Add(new NativeMethod(new Native_class_File_boolean_touch_Impl())
			{
				ClassName = "File",
				Name = new NameSourceInterval("touch"),
				ReturnType = BooleanType.Type,
				IsGlobal = false
			});
		}

		/// <summary>
		/// FileReader has a path constructor and read, readLine, readToEnd, eof and close.
		/// </summary>
		private void InitNativeMethodsClassFileReader()
		{
			methods.Add(new NativeMethod(new Native_class_FileReader_constructor_String_Impl())
			{
				ClassName = "FileReader",
				Name = null, // constructor
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));

			methods.Add(new NativeMethod(new Native_class_FileReader_char_read_Impl())
			{
				ClassName = "FileReader",
				Name = new NameSourceInterval("read"),
				ReturnType = CharacterType.Type,
				IsGlobal = false
			});

			methods.Add(new NativeMethod(new Native_class_FileReader_String_readLine_Impl())
			{
				ClassName = "FileReader",
				Name = new NameSourceInterval("readLine"),
				ReturnType = new UnresolvedNativeClassParameter("String"),
				IsGlobal = false
			});

			methods.Add(new NativeMethod(new Native_class_FileReader_String_readToEnd_Impl())
			{
				ClassName = "FileReader",
				Name = new NameSourceInterval("readToEnd"),
				ReturnType = new UnresolvedNativeClassParameter("String"),
				IsGlobal = false
			});

			methods.Add(new NativeMethod(new Native_class_FileReader_boolean_eof_Impl())
			{
				ClassName = "FileReader",
				Name = new NameSourceInterval("eof"),
				ReturnType = BooleanType.Type,
				IsGlobal = false
			});

			methods.Add(new NativeMethod(new Native_class_FileReader_void_close_Impl())
			{
				ClassName = "FileReader",
				Name = new NameSourceInterval("close"),
				IsGlobal = false
			});
		}

		/// <summary>
		/// The two write overloads differ only by a char or String parameter. The two writeLine
		/// overloads differ by arity, so all four resolve by argument type and count.
		/// </summary>
		private void InitNativeMethodsClassFileWriter()
		{
			methods.Add(new NativeMethod(new Native_class_FileWriter_constructor_String_Impl())
			{
				ClassName = "FileWriter",
				Name = null, // constructor
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));

			methods.Add(new NativeMethod(new Native_class_FileWriter_constructor_String_boolean_Impl())
			{
				ClassName = "FileWriter",
				Name = null, // constructor
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")).AddNamelessFormalParameter(BooleanType.Type));

			methods.Add(new NativeMethod(new Native_class_FileWriter_void_write_char_Impl())
			{
				ClassName = "FileWriter",
				Name = new NameSourceInterval("write"),
				ReturnType = null,
				IsGlobal = false
			}.AddNamelessFormalParameter(CharacterType.Type));

			methods.Add(new NativeMethod(new Native_class_FileWriter_void_write_String_Impl())
			{
				ClassName = "FileWriter",
				Name = new NameSourceInterval("write"),
				ReturnType = null,
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));

			methods.Add(new NativeMethod(new Native_class_FileWriter_void_writeLine_Impl())
			{
				ClassName = "FileWriter",
				Name = new NameSourceInterval("writeLine"),
				IsGlobal = false
			});

			methods.Add(new NativeMethod(new Native_class_FileWriter_void_writeLine_String_Impl())
			{
				ClassName = "FileWriter",
				Name = new NameSourceInterval("writeLine"),
				IsGlobal = false
			}.AddNamelessFormalParameter(new UnresolvedNativeClassParameter("String")));

			methods.Add(new NativeMethod(new Native_class_FileWriter_void_close_Impl())
			{
				ClassName = "FileWriter",
				Name = new NameSourceInterval("close"),
				IsGlobal = false
			});
		}

		/// <summary>
		/// Created on the first read of I, and the same object is returned afterwards.
		/// </summary>
		private static GlobalNativeMethods instance = null;
		public static GlobalNativeMethods I
		{
			get
			{
				if (instance == null)
				{
					instance = new GlobalNativeMethods();
				}
				return instance;
			}
		}

		#region debug methods
		private class Native_void_printProcesState_Impl : Native_void_method_Impl
		{
			protected override void Execute(EContext context)
			{
				// Prints the process state between two 70-dash lines.
				PrintLine();
				context.Process.PrintState();
				PrintLine();
			}
		}

		private class Native_void_printThreadState_Impl : Native_void_method_Impl
		{
			protected override void Execute(EContext context)
			{
				PrintLine();
				context.Thread.PrintState();
				PrintLine();
			}
		}

		private class Native_void_printMethodState_Impl : Native_void_method_Impl
		{
			protected override void Execute(EContext context)
			{
				throw new NotImplementedException();
			}
		}

		private class Native_void_printObjectState_Impl : Native_void_method_Impl
		{
			protected override void Execute(EContext context)
			{
				throw new NotImplementedException();
			}
		}

		private class Native_void_printIds_Impl : Native_void_method_Impl
		{
			protected override void Execute(EContext context)
			{
				PrintLine();
				context.IdBase.PrintIds();
				PrintLine();
			}
		}
		#endregion

		#region helper methods
		/// <summary>
		/// Turns an ErrorId member name into a RuntimeError with the given details. Enum.TryParse
		/// is case-sensitive here. An unknown name throws a plain Exception instead, which
		/// DispatchNativeMethod wraps as NotSpecified with "(Native: Unknown ErrorId: ...)".
		/// </summary>
		private static void ThrowRuntimeError(string errorIdString, params string[] details)
		{
			ErrorId errorId;
			bool success = Enum.TryParse(errorIdString, out errorId);
			// Enum.TryParse matches the text against the ErrorId member names, so a language-level
			// call such as throwRuntimeError("FileNotFoundException", path) raises that error with the
			// remaining strings as its details.
			if (success)
			{
				throw new RuntimeError(errorId, details);
			}
			throw new Exception("Unknown ErrorId: " + errorIdString);
		}

		private static Variable GetThisVariable(EContext context)
		{
			// Finds the `this` variable that DispatchNativeMethod added to the current frame's
			// local scope.
			return context.ResolveVariable(new NameSourceInterval("this"), false).Variable;
		}

		private static Instance GetThisInstance(EContext context)
		{
			// The value is unboxed straight to Instance, so calls without a receiver fail here.
			return (Instance)GetThisVariable(context).GetValue(context).Value;
		}

		/// <summary>
		/// Looks up a named field on an object passed as an argument, such as a Color's r. The
		/// lookup uses that object's own class, not the receiver's.
		/// </summary>
		private static Variable GetInstanceVariable(IValue value, string name)
		{
			ObjectReferenceValue reference = (ObjectReferenceValue)value;
			Instance instance = (Instance)reference.Value;
			return instance.ResolveVariable(new NameSourceInterval(name, null), false, instance.Class).Variable;
		}

		private static object GetInstanceVariableValue(EContext context, IValue value, string name)
		{
			return GetInstanceVariable(value, name).GetValue(context).Value;
		}

		/// <summary>
		/// Names are resolved through the context, which reaches the receiver's fields via `this`.
		/// A local variable of the same name in this frame would be found instead.
		/// </summary>
		private static void SetVariableValue(EContext context, string name, IValue value)
		{
			ResolvedVariable rv = context.ResolveVariable(new NameSourceInterval(name, null), false);
			rv.Variable.SetValue(context, value);
		}

		/// <summary>
		/// Wraps the int as an IntegerType value before storing. setTime uses it for the Date
		/// fields.
		/// </summary>
		private static void SetVariableValue(EContext context, string name, int value)
		{
			ResolvedVariable rv = context.ResolveVariable(new NameSourceInterval(name, null), false);
			rv.Variable.SetValue(context, PrimitiveValue.Create(IntegerType.Type, value));
		}

		private static void SetVariableValue(EContext context, string name, string value)
		{
			ResolvedVariable rv = context.ResolveVariable(new NameSourceInterval(name, null), false);
			Instance strObj = ClassUtils.CreateStringObject(context, value);
			rv.Variable.SetValue(context, PrimitiveValue.Create(IntegerType.Type, strObj));
		}

		/// <summary>
		/// Same context lookup as SetVariableValue, returning the variable's current IValue.
		/// </summary>
		private static IValue GetVariableValue(EContext context, string name)
		{
			ResolvedVariable rv = context.ResolveVariable(new NameSourceInterval(name, null), false);
			return rv.Variable.GetValue(context);
		}
		#endregion
	}
}
