/*
 * Handles attaching and detaching for triggers, their actions and collections of them; each keeps
 * the one DependencyObject it is attached to. A TriggerAction refuses any object whose type fails
 * its constraint, while a TriggerBase accepts any object. AttachableCollection listens to its own
 * change events and passes each removed and added item to its subclass, and it calls the subclass
 * hooks around setting the object.
 */
using System;
using System.Collections.Specialized;
using System.Windows;

namespace IOTClient.Interactivity {
	/// <summary>Base of the trigger actions: attaches to one object of an allowed type.</summary>
	public abstract class TriggerAction : DependencyObject {

		/// <summary>
		/// The type that every associated object must be an instance of; instances of derived types
		/// pass as well.
		/// </summary>
		private readonly Type associatedObjectTypeConstraint;

		internal TriggerAction(Type associatedObjectTypeConstraint) {
			this.associatedObjectTypeConstraint = associatedObjectTypeConstraint;
		} // TriggerAction

		protected internal DependencyObject AssociatedObject { get; private set; }

		/// <summary>
		/// Attach checks against this property rather than the field, so a subclass that overrides
		/// it changes the check.
		/// </summary>
		protected virtual Type AssociatedObjectTypeConstraint {
			get { return associatedObjectTypeConstraint; }
		} // AssociatedObjectTypeConstraint

		internal bool IsHosted { get; set; }

		/// <summary>
		/// Null skips the type check and only clears the link, as Detach does. A wrong type throws
		/// before AssociatedObject changes, so the earlier object stays attached.
		/// </summary>
		internal void Attach(DependencyObject dependencyObject) {
			if (dependencyObject != null && !AssociatedObjectTypeConstraint.IsInstanceOfType(dependencyObject))
				throw new InvalidOperationException(dependencyObject.GetType().Name + " is not a " + AssociatedObjectTypeConstraint.Name);
			AssociatedObject = dependencyObject;
		} // Attach

		internal void Detach() {
			AssociatedObject = null;
		} // Detach
	} // class TriggerAction

	/// <summary>Base of the triggers that hold actions.</summary>
	public abstract class TriggerBase : DependencyObject {

		internal DependencyObject AssociatedObject { get; private set; }

		internal void Attach(DependencyObject dependencyObject) {
			AssociatedObject = dependencyObject;
		} // Attach

		internal void Detach() {
			AssociatedObject = null;
		} // Detach
	} // class TriggerBase

	/// <summary>Collection that attaches its items to the object it is attached to.</summary>
	public abstract class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject {

		/// <summary>
		/// FreezableCollection implements the change event explicitly, which is why the cast is
		/// needed; subscribing here sends every later add, remove or replace to ItemRemoved and
		/// ItemAdded.
		/// </summary>
		internal AttachableCollection() {
			((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
		} // AttachableCollection

		protected DependencyObject AssociatedObject { get; private set; }

		internal abstract void ItemAdded(T item);

		internal abstract void ItemRemoved(T item);

		protected abstract void OnAttached();

		protected abstract void OnDetaching();

		/// <summary>
		/// AssociatedObject is set before OnAttached and cleared only after OnDetaching, so both
		/// hooks can read the object.
		/// </summary>
		public void Attach(DependencyObject dependencyObject) {
			AssociatedObject = dependencyObject;
			OnAttached();
		} // Attach

		public void Detach() {
			OnDetaching();
			AssociatedObject = null;
		} // Detach

		/// <summary>
		/// Removed items are handled before added ones, so in a replace the old item is let go
		/// before the new one is taken on.
		/// </summary>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (e.OldItems != null)
				foreach (T item in e.OldItems)
					ItemRemoved(item);
			if (e.NewItems != null)
				foreach (T item in e.NewItems)
					ItemAdded(item);
		} // OnCollectionChanged
	} // class AttachableCollection

	internal static class ExceptionStringTable {
		internal const string CannotHostTriggerActionMultipleTimesExceptionMessage =
			"This trigger action is already hosted by a trigger; remove it there before adding it here.";
	} // class ExceptionStringTable
} // namespace IOTClient.Interactivity
