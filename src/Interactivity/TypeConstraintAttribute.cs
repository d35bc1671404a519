using System;

namespace IOTClient.Interactivity {

	/// <summary>Type Constraint Attribute の Class です。</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class TypeConstraintAttribute : Attribute {

		/// <summary>コンストラクタです。</summary>
		/// <param name="constraint">制約にするアタッチ可能な型</param>
		public TypeConstraintAttribute(System.Type constraint) {
			// Stored as given, including null. With Inherited = false, a derived class does not
			// take on its base class's constraint.
			Constraint = constraint;
		} // TypeConstraintAttribute

		/// <summary>アタッチ可能な型を取得します。</summary>
		public System.Type Constraint { get; }
	} // class TypeConstraintAttribute
} // namespace IOTClient.Interactivity
