/*
 * Keeps the triggers of one object attached to that object. A trigger added while the collection
 * is attached is attached at once, and a removed trigger is detached if it was attached. Attaching
 * or detaching the collection does the same for every trigger it holds.
 */
using System.Windows;  // コンパイルエラー対策

namespace IOTClient.Interactivity {
	/// <summary>Trigger の Collection の Class です。</summary>
	/// <state>Modified</state>
	public sealed class TriggerCollection : AttachableCollection<TriggerBase> {

		internal TriggerCollection() {
		} // TriggerCollection

		/// <summary>アタッチ処理を実行します。</summary>
		protected override void OnAttached() {
			foreach (TriggerBase triggerBase in this)
				triggerBase.Attach(AssociatedObject);
		} // OnAttached

		/// <summary>デタッチ処理を実行します。</summary>
		protected override void OnDetaching() {
			foreach (TriggerBase triggerBase in this)
				triggerBase.Detach();
		} // OnDetaching

		/// <summary>
		/// Before the collection is attached, adding only stores the trigger, and OnAttached
		/// attaches it later.
		/// </summary>
		internal override void ItemAdded(TriggerBase item) {
			if (AssociatedObject == null)
				return;
			item.Attach(AssociatedObject);
		} // ItemAdded

		internal override void ItemRemoved(TriggerBase item) {
			if (item.AssociatedObject == null)
				return;
			item.Detach();
		} // ItemRemoved

		/// <summary>このインスタンスのクローンを作成します。</summary>
		/// <returns>作成されたクローンを返します。</returns>
		protected override Freezable CreateInstanceCore() {
			return new TriggerCollection();
		} // CreateInstanceCore
	} // class TriggerCollection
} // namespace IOTClient.Interactivity
