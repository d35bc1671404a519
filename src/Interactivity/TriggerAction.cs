using System.Diagnostics;
using System.Windows;

namespace IOTClient.Interactivity {
	/// <summary>Trigger Action の Class です。</summary>
	/// <state>Modified</state>
	/// <typeparam name="T">アタッチ可能なオブジェクトの型を指定します。</typeparam>
	public abstract class TriggerAction<T> : TriggerAction
		where T : DependencyObject {

		/// <summary>コンストラクタです。</summary>
		protected TriggerAction()
			: base(typeof(T)) {
		} // TriggerAction

		/// <summary>ターゲットのオブジェクトを取得します。</summary>
		/// <state>Modified</state>
		protected new T AssociatedObject {
			// typeof(T) is passed to the base constructor as the attachable type. This cast throws
			// InvalidCastException if the object it holds is not a T.
			[DebuggerStepThrough]
			get { return (T)base.AssociatedObject; }
		} // AssociatedObject

		/// <summary>アタッチ可能なオブジェクトの型を取得します。</summary>
		/// <state>Modified</state>
		protected sealed override System.Type AssociatedObjectTypeConstraint {
			// Sealed, so derived actions cannot change the constraint that comes from T.
			[DebuggerStepThrough]
			get { return base.AssociatedObjectTypeConstraint; }
		} // AssociatedObjectTypeConstraint
	} // class TriggerAction
} // namespace IOTClient.Interactivity
