/*
 * Holds the actions of one trigger and keeps each action attached to the same object as the
 * collection. Actions added while the collection is attached are attached at once. Attaching or
 * detaching the collection does the same for every action in it. An action may sit in only one
 * collection at a time: IsHosted marks this, and adding an action that is already hosted throws.
 */
using System.Windows;  // コンパイルエラー対策

namespace IOTClient.Interactivity {
	/// <summary>Trigger Action Collection の Class です。</summary>
	/// <state>Modified</state>
	public class TriggerActionCollection : AttachableCollection<TriggerAction> {

		internal TriggerActionCollection() {
		} // TriggerActionCollection

		/// <summary>このインスタンスのクローンを作成します。</summary>
		/// <returns>作成されたクローンを返します。</returns>
		protected override Freezable CreateInstanceCore() {
			return new TriggerActionCollection();
		} // CreateInstanceCore

		/// <summary>
		/// IsHosted is set only after Attach returns, so an action whose Attach throws is not
		/// marked as hosted.
		/// </summary>
		internal override void ItemAdded(TriggerAction item) {
			if (item.IsHosted)
				throw new System.InvalidOperationException(ExceptionStringTable.CannotHostTriggerActionMultipleTimesExceptionMessage);
			if (AssociatedObject != null)
				item.Attach(AssociatedObject);

			item.IsHosted = true;
		} // ItemAdded

		/// <summary>
		/// Detaches the action only if it is attached, then clears IsHosted so it can be added to
		/// another collection.
		/// </summary>
		internal override void ItemRemoved(TriggerAction item) {
			if (item.AssociatedObject != null)
				item.Detach();
			item.IsHosted = false;
		} // ItemRemoved

		/// <summary>アタッチ処理を実行します。</summary>
		protected override void OnAttached() {
			foreach (TriggerAction triggerAction in this)
				triggerAction.Attach(AssociatedObject);
		} // OnAttached

		/// <summary>デタッチ処理を実行します。</summary>
		protected override void OnDetaching() {
			foreach (TriggerAction triggerAction in this)
				triggerAction.Detach();
		} // OnDetaching
	} // class TriggerActionCollection
} // namespace IOTClient.Interactivity
