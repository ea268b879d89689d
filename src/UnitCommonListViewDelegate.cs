/*
 * Connects a UnitCommonListViewController to the screen that uses it. Commands such as initialize,
 * finish, sort, truncate, add and iterate are forwarded to the controller. The On... methods,
 * CanTruncate and IsAnimation instead run whichever public delegate field the screen has assigned.
 * The constructor passes this object to the controller's Setup, so the two are linked before any
 * other call. An unassigned delegate is harmless: the void hooks do nothing and the two query
 * hooks answer false.
 */
using System.Collections;

public class UnitCommonListViewDelegate
{
	private UnitCommonListViewController unitCommonListView;

	private UnityEngine.Transform parent;

	public System.Action beforeInitialize;

	public System.Action<ContentsHeaderViewController> onCreateHeader;

	public System.Action onCreateUnits;

	public System.Action<UnityEngine.GameObject> onDestroyUnit;

	public System.Action<UnityEngine.GameObject> onCellTouch;

	public System.Action onFinishShowAnimation;

	public System.Action onFinishHideAnimation;

	public System.Action onSort;

	public System.Action<UnityEngine.GameObject> onModified;

	public System.Func<UnityEngine.GameObject, bool> canTruncate;

	public System.Action<UnityEngine.GameObject> onRemoved;

	public System.Func<bool> isAnimation;

	/// <summary>
	/// Stores the controller and registers this delegate with it, together with the starting sort
	/// type and comparer. Every forwarding method below relies on the controller stored here.
	/// </summary>
	public UnitCommonListViewDelegate(UnitCommonListViewController ctrl, GameUtility.SortType sortType, IComparer comparer)
	{
		unitCommonListView = ctrl;
		ctrl.Setup(this, sortType, comparer);
	}

	public void Initialize(bool animated)
	{
		unitCommonListView.Initialize(animated);
	}

	public void Finish(bool animated)
	{
		unitCommonListView.Finish(animated);
	}

	public void Truncate()
	{
		unitCommonListView.Truncate();
	}

	public void AddList(UnityEngine.GameObject obj)
	{
		unitCommonListView.AddList(obj);
	}

	/// <summary>
	/// Each hook checks its delegate for null, so a screen only needs to assign the callbacks it
	/// cares about.
	/// </summary>
	public void BeforeInitialize()
	{
		if (beforeInitialize != null)
		{
			beforeInitialize();
		}
	}

	public void OnCreateHeader(ContentsHeaderViewController ctrl)
	{
		if (onCreateHeader != null)
		{
			onCreateHeader(ctrl);
		}
	}

	public void OnCreateUnits()
	{
		if (onCreateUnits != null)
		{
			onCreateUnits();
		}
	}

	public void OnDestroyUnit(UnityEngine.GameObject obj)
	{
		if (onDestroyUnit != null)
		{
			onDestroyUnit(obj);
		}
	}

	public void OnCellTouch(UnityEngine.GameObject obj)
	{
		if (onCellTouch != null)
		{
			onCellTouch(obj);
		}
	}

	public void OnFinishShowAnimation()
	{
		if (onFinishShowAnimation != null)
		{
			onFinishShowAnimation();
		}
	}

	public void OnFinishHideAnimation()
	{
		if (onFinishHideAnimation != null)
		{
			onFinishHideAnimation();
		}
	}

	public void OnSort()
	{
		if (onSort != null)
		{
			onSort();
		}
	}

	/// <summary>
	/// After sorting, the list is scrolled back to the top without animation through Top(false).
	/// ReSort and ReSortRange do not scroll.
	/// </summary>
	public void Sort(GameUtility.SortType sortType, IComparer comparer)
	{
		unitCommonListView.Sort(sortType, comparer);
		unitCommonListView.Top(false);
	}

	/// <summary>
	/// Sorts only count items starting at index, for example index 2 and count 3 cover items 2 to
	/// 4, and then jumps to the top just as Sort does.
	/// </summary>
	public void SortRange(int index, int count, GameUtility.SortType sortType, IComparer comparer)
	{
		unitCommonListView.SortRange(index, count, sortType, comparer);
		unitCommonListView.Top(false);
	}

	public void ReSort()
	{
		unitCommonListView.ReSort();
	}

	public void ReSortRange(int index, int count)
	{
		unitCommonListView.ReSortRange(index, count);
	}

	public void OnModified(UnityEngine.GameObject obj)
	{
		if (onModified != null)
		{
			onModified(obj);
		}
	}

	/// <summary>
	/// If no canTruncate delegate is set, the answer is false for every object.
	/// </summary>
	public bool CanTruncate(UnityEngine.GameObject obj)
	{
		if (canTruncate != null)
		{
			return canTruncate(obj);
		}
		return false;
	}

	public void OnRemoved(UnityEngine.GameObject obj)
	{
		if (onRemoved != null)
		{
			onRemoved(obj);
		}
	}

	public void ForEach(System.Action<UnityEngine.GameObject> action)
	{
		unitCommonListView.ForEach(action);
	}

	/// <summary>
	/// Reports no animation in progress when isAnimation is unassigned.
	/// </summary>
	public bool IsAnimation()
	{
		if (isAnimation != null)
		{
			return isAnimation();
		}
		return false;
	}

	public bool BackMessage()
	{
		return unitCommonListView.BackMessage();
	}
}
