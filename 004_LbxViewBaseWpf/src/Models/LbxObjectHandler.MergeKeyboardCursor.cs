/*
 * Binds label objects to database fields and applies the active record's values, turns key presses
 * into caret, table-cell or object moves according to CurrentState, and picks the mouse cursor for
 * a point. It also clamps oversized line rectangles and selects or renames layout sheets.
 * MergeField writes each object's merge style, creating one with GetOrAddMergeFieldStyle if
 * needed, and then refreshes merged data. ChangeRecordNo turns a selected record into
 * _lbx.DatabaseRecordNo and refreshes date-times and merged data. The methods share CurrentState,
 * SelectedObjects, SelectedCells and _undoManager. SuitableCursorType also sets CurrentTapeState
 * and CurrentCutlineState as it runs, so hovering arms the tape-resize and cutline modes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using Reactive.Bindings;
using System.Collections.Specialized;

namespace LbxViewBase.Wpf.Models {
	internal partial class LbxObjectHandler : BindableBase, ILbxObjectHandler {
		/// <summary>
		/// Unbinds or blanks every merged object, then refreshes the layout once after the loop
		/// rather than once per object.
		/// </summary>
		public void ClearMergeObjectsData() {
			// Record number 0 means no active record, so UpdateDateTimesData computes index -1
			// from it and returns early.
			_lbx.DatabaseRecordNo = 0;
			foreach (IPtObj ptObj in GetMergedObjs()) {
				var mergeFieldName = GetMergeFieldName(ptObj);
				// An object with no resolvable merge field loses its merge binding entirely; the
				// others keep the binding but lose their text, script and print format.
				if (mergeFieldName == null) {
					ClearDbMergeProperty(new[] { ptObj });
					continue;
				}
				ptObj.Text = string.Empty;
				ClearMergedObjsInputMethod(ptObj);
			}

			RefreshMergedObjectsLayout();
		}

		public void UpdateDateTimesData() {
			// DatabaseRecordNo is 1-based: a record number of 3 reads DataTable row 2, and 0 gives
			// -1, which ends the method.
			var activeIndex = _lbx.DatabaseRecordNo - 1;
			if (activeIndex == -1) {
				return;
			}

			// With no columns no field name can match, so every date-time object is left as it is.
			if (DatabaseData.Value.Columns.Count == 0) {
				return;
			}

			foreach (IDateTimeObj dateTimeObj in GetMergedDateTimes()) {
				DateTimeProperty dateTimeProperty = dateTimeObj.GetDateTimeProperty();
				string additionMergeFieldName = dateTimeProperty.AdditionMergeFieldName;
				// An unset or vanished column sets the object back to the Normal source and clears
				// the field name, so GetMergedDateTimes no longer returns it.
				if (string.IsNullOrEmpty(additionMergeFieldName) ||
				    !DatabaseData.Value.Columns.Contains(additionMergeFieldName)) {
					dateTimeProperty.AdditionPeriodSourceType =
						DateTimeAdditionPeriodSourceType.Normal;
					dateTimeProperty.AdditionMergeFieldName = "";

					dateTimeObj.SetDateTimeProperty(dateTimeProperty);
					continue;
				}

				try {
					int newAdditionPeriod = DatabaseConverter.GetValidDatetimeAdditionPeriodValue(DatabaseData.Value.Rows[activeIndex][additionMergeFieldName].ToString());
					dateTimeProperty.AdditionPeriod = newAdditionPeriod;
					dateTimeObj.SetDateTimeProperty(dateTimeProperty);
				} catch (IndexOutOfRangeException) {
					// Retain the previous value if the record row is unavailable.
				}
			}
		}

		/// <summary>
		/// Removes the object's transfer script and, for text objects only, clears
		/// EditOnPrintFormat.
		/// </summary>
		private void ClearMergedObjsInputMethod(IPtObj obj) {
			TransferScriptUtil.RemoveObjectScript(_lbx, obj);
			var textObj = obj as ITextObj;
			if (textObj != null) {
				textObj.EditOnPrintFormat = "";
			}
		}

		/// <summary>
		/// Returns null rather than an empty list when no table is selected; otherwise turns each
		/// selected cell address into a handle and then into its selection rectangle, in
		/// SelectedCells order.
		/// </summary>
		public List<Rectangle> GetSelectedCellRectangles() {
			if (SelectedTableObj == null) {
				return null;
			}

			return SelectedCells.Select(cell => {
				int cellHandleId = SelectedTableObj.AdrToHandle(cell.Address);
				return SelectedTableObj.GetCellRect(cellHandleId, CellSide.Select);
			}).ToList();
		}

		public IList<IPtObj> GetSelectedPtObjs() {
			// While any table cell is selected, the objects inside the table selection stand in
			// for the ordinary selection.
			return SelectedCells.Count > 0
				? SelectedObjsInTable
				: SelectedObjects;
		}

		public List<IPtObj> GetMergeableObjs() => EnumerateMergeableObjs().ToList();

		/// <summary>
		/// An object can be merged only if it is editable, not linked, and is a text, barcode or
		/// arrange object.
		/// </summary>
		private IEnumerable<IPtObj> EnumerateMergeableObjs() =>
			_lbx.EnumerateAllPtObjects().Where(obj =>
				obj.CanEdit &&
				obj.LinkState != LinkStatus.Linked &&
				(obj is ITextObj || obj is IBarcodeObj || obj is IArrangeObj));

		private IEnumerable<IPtObj> GetMergedObjs() => EnumerateMergeableObjs().Where(o => o.IsDbMerge);

		/// <summary>
		/// Unlike GetMergedObjs, this skips the CanEdit and link filters, so it also yields
		/// read-only and linked merged objects.
		/// </summary>
		private IEnumerable<IPtObj> GetAllMergedObjs() =>
			_lbx.EnumerateAllPtObjects()
				.Where(obj => obj is ITextObj || obj is IBarcodeObj || obj is IArrangeObj)
				.Where(o => o.IsDbMerge);

		/// <summary>
		/// Selects date-time objects whose addition period is read from a database field.
		/// </summary>
		private IEnumerable<IDateTimeObj> GetMergedDateTimes() => _lbx.EnumerateAllPtObjects()
			.OfType<IDateTimeObj>()
			.Where(obj => obj.GetDateTimeProperty().AdditionPeriodSourceType ==
				DateTimeAdditionPeriodSourceType.DatabaseField);

		public bool HasMergedObjs() {
			return GetMergedObjs().Any() || GetMergedDateTimes().Any();
		}

		/// <summary>
		/// An empty dictionary returns before any undo point is registered. Passing false for
		/// registerUndoPoint lets a caller register the undo point itself.
		/// </summary>
		public void MergeField(Dictionary<IPtObj, string> mergeObj, bool registerUndoPoint = true) {
			if (mergeObj.Count == 0) {
				return;
			}

			if (registerUndoPoint) {
				_undoManager.RegisterUndoPoint();
			}

			// All property writes and the data refresh run inside IgnoringRegisterUndoPointAction,
			// under the single undo point registered above.
			_undoManager.IgnoringRegisterUndoPointAction(() => {
				foreach (IPtObj ptObj in mergeObj.Keys) {
					DbMergeProperty dbMergeProperty = ptObj.GetDbMergeProperty();
					var selectedMergeField = mergeObj[ptObj];
					if (string.IsNullOrEmpty(selectedMergeField)) {
						// Empty string unbinds the object from the merge style.
						dbMergeProperty.MergeFieldStyle = "";
					} else {
						// Binding to a field reuses or creates a style for it and resets
						// RecordOffset to 0.
						dbMergeProperty.MergeFieldStyle = GetOrAddMergeFieldStyle(selectedMergeField);
						dbMergeProperty.RecordOffset = 0;
					}
					ptObj.SetDbMergeProperty(dbMergeProperty);
				}
				// Text editing ends before the merged data is refreshed, because rebinding can
				// replace the text being edited.
				if (CurrentState == ILbxObjectHandler.State.EditingText) {
					CurrentState = ILbxObjectHandler.State.SelectedObjects;
				}
				UpdateMergeObjectsData();
			});
		}

		public bool MergeRegisterUndoPointAction(Action action) {
			return _undoManager.MergeRegisterUndoPointAction(action);
		}

		/// <summary>
		/// Applies the same reset as the missing-column branch of UpdateDateTimesData, but to every
		/// date-time object bound to a field.
		/// </summary>
		private void ClearMergedDateTimesProperty() {
			IEnumerable<IDateTimeObj> mergedDateTimes = GetMergedDateTimes();
			if (!mergedDateTimes.Any()) {
				return;
			}

			foreach (IDateTimeObj dateTimeObj in mergedDateTimes) {
				DateTimeProperty dateTimeProperty = dateTimeObj.GetDateTimeProperty();
				dateTimeProperty.AdditionPeriodSourceType = DateTimeAdditionPeriodSourceType.Normal;
				dateTimeProperty.AdditionMergeFieldName = "";
				dateTimeObj.SetDateTimeProperty(dateTimeProperty);
			}
		}

		/// <summary>
		/// A style whose FieldName matches is reused. Otherwise a unique Name is chosen from the
		/// current style array: with "Price" and "Price0" already taken, the loop tries "Price0",
		/// then "Price1", and returns "Price1". The first suffix is 0.
		/// </summary>
		private string GetOrAddMergeFieldStyle(string fieldName) {
			DatabaseMergeFieldStyle[] styles = _lbx.GetDatabaseMergeFieldStyles();
			DatabaseMergeFieldStyle existingStyle = styles.FirstOrDefault(s => s.FieldName == fieldName);
			if (existingStyle != null) {
				return existingStyle.Name;
			}

			string styleName = fieldName;
			int numberLabel = 0;
			while (styles.Any(s => s.Name == styleName)) {
				styleName = fieldName + numberLabel;
				numberLabel++;
			}
			var newStyle = new DatabaseMergeFieldStyle {
				FieldName = fieldName,
				Name = styleName,
				IsJoinedField = false
			};
			// Writes back the whole style array with the new style appended.
			_lbx.SetDatabaseMergeFieldStyles(styles.Append(newStyle).ToArray());
			return styleName;
		}

		/// <summary>
		/// isIgnored stays true unless a branch handles the key. No key is handled while a handle
		/// is being grabbed or objects are moving or resizing.
		/// </summary>
		public void KeyDown(Key key, bool isShiftDown, bool isCtrlDown, out bool isIgnored) {
			isIgnored = true;
			if (CurrentState == ILbxObjectHandler.State.SelectingHandleOnObject ||
			    CurrentState == ILbxObjectHandler.State.MovingObjects ||
			    CurrentState == ILbxObjectHandler.State.ResizingObjects) {
				return;
			}

			switch (key) {
				// Tab is handled only when cells are selected, and it returns in every case, so it
				// never reaches the later branches. When MoveTableCellByTab succeeds during text
				// editing, the state falls back to cell selection.
				case Key.Tab when CurrentState == ILbxObjectHandler.State.SelectingTableCells ||
				                  CurrentState == ILbxObjectHandler.State.EditingText:
					if (SelectedCells.Count > 0) {
						if (MoveTableCellByTab(isShiftDown) &&
						    CurrentState == ILbxObjectHandler.State.EditingText) {
							CurrentState = ILbxObjectHandler.State.SelectingTableCells;
						}
						isIgnored = false;
					}

					return;
			}

			if (key == Key.Enter &&
			    (CurrentState == ILbxObjectHandler.State.SelectedObjects ||
			     CurrentState == ILbxObjectHandler.State.SelectingTableCells)) {
				IList<IPtObj> selectedPtObjs = GetSelectedPtObjs();
				// Pressing Enter on a single empty cell creates a text object that keeps the cell
				// size, selects it, and re-reads the selection so the check below can start
				// editing it.
				if (CurrentState == ILbxObjectHandler.State.SelectingTableCells &&
				    SelectedCells.Count == 1 && selectedPtObjs.Count == 0) {
					ITableCell tableCell = SelectedCells[0];
					if (tableCell.GetObject() == null) {
						ITextObj newTextObj = CreateTextObjPreservingCellSize(SelectedTableObj, tableCell);
						SelectedObjsInTable.ClearAndAdd(newTextObj);
						selectedPtObjs = GetSelectedPtObjs();
					}
				}

				// Editing starts only when exactly one editable text object is selected.
				if (selectedPtObjs.Count == 1 && selectedPtObjs[0] is ITextObj textObj &&
				    IsEditable(textObj)) {
					CurrentState = ILbxObjectHandler.State.EditingText;
					IsRerenderRequired.Value = true;
					isIgnored = false;
				}
			}

			// Arrow keys move the caret while editing, move the cell selection while selecting
			// cells, and otherwise move the selected objects. The key is always marked as handled.
			if (new List<Key> { Key.Left, Key.Right, Key.Up, Key.Down }.Contains(key)) {
				var direction = key switch {
					Key.Up => MovingDirection.Up,
					Key.Down => MovingDirection.Down,
					Key.Left => MovingDirection.Left,
					Key.Right => MovingDirection.Right,
					_ => MovingDirection.Up
				};

				if (CurrentState == ILbxObjectHandler.State.EditingText) {
					MoveCaret(direction, isShiftDown, isCtrlDown);
				} else if (CurrentState == ILbxObjectHandler.State.SelectingTableCells) {
					MoveTableCell(direction, isShiftDown);
				} else {
					MoveSelectedObject(direction, isShiftDown);
				}

				isIgnored = false;
			}

			if (CurrentState == ILbxObjectHandler.State.EditingText) {
				// Escape leaves text editing and requests a rerender, but it does not clear
				// isIgnored.
				if (key == Key.Escape) {
					CurrentState = ILbxObjectHandler.State.SelectedObjects;
					IsRerenderRequired.Value = true;
					return;
				}

				if (key == Key.Home) {
					MoveCaret(MovingDirection.Home, isShiftDown, isCtrlDown);
					isIgnored = false;
					return;
				}

				if (key == Key.End) {
					MoveCaret(MovingDirection.End, isShiftDown, isCtrlDown);
					isIgnored = false;
				}
			}
		}

		/// <summary>
		/// Only top-level table objects from GetPtObjects are resized, not objects reached through
		/// EnumerateAllPtObjects.
		/// </summary>
		public void UpdateCellObjsSize() {
			foreach (ITableObj obj in _lbx.GetPtObjects().OfType<ITableObj>()) {
				obj.UpdateSize();
			}
			SetModified(false);
		}

		/// <summary>
		/// Works only in the SelectedObjects state with at least one object present. Going forward
		/// starts from the last selected object, going back from the first.
		/// </summary>
		public void CirculateSelectingObject(bool inverse) {
			IPtObj[] objs = _lbx.GetPtObjects();
			if (objs.Length == 0 || CurrentState is not ILbxObjectHandler.State.SelectedObjects) {
				return;
			}

			IEnumerable<IPtObj> searchTarget = SelectedObjects.Count == 0
				? objs
				: SelectedObjects;

			IPtObj currentSelectedObj = inverse
				? searchTarget.First()
				: searchTarget.Last();

			// Adding objs.Length keeps the sum non-negative before the modulo. With 4 objects and
			// nothing selected, forward starts at objs.Last() (index 3), giving (3+4+1)%4 = 0;
			// inverse starts at index 0, giving (0+4-1)%4 = 3.
			int selectedObjIndex = (Array.FindIndex(objs, obj => obj.Equals(currentSelectedObj)) +
			                        objs.Length +
			                        (inverse ? -1 : 1)) % objs.Length;

			SelectedObjects.ClearAndAdd(objs[selectedObjIndex]);
			CurrentState = ILbxObjectHandler.State.SelectedObjects;
		}

		private void MoveSelectedObject(MovingDirection direction, bool isShiftDown) {
			// The undo point is registered before any object moves, even if none of them can move.
			_undoManager.RegisterUndoPoint();

			// Snap mode only applies when a single object is selected.
			bool snap = _isSnapToGrid && _gridIntervalLp > 0 && SelectedObjects.Count == 1;
			int d = isShiftDown ? ShiftMoveDistance : MoveDistance;

			// Only one of dx and dy is non-zero, and MoveTo is given offsets rather than absolute
			// coordinates.
			int dx = 0, dy = 0;
			switch (direction) {
				case MovingDirection.Up:
					dy = -d;
					break;
				case MovingDirection.Down:
					dy = d;
					break;
				case MovingDirection.Left:
					dx = -d;
					break;
				case MovingDirection.Right:
					dx = d;
					break;
			}

			SelectedObjects.ToList().ForEach(x => {
				if (!x.CanMove) {
					return;
				}

				if (snap) {
					Rectangle r = x.Position;
					// In snap mode, the offset comes from GuidelineUtil.NextGridStep using the
					// object's leading and trailing edges on that axis and the sign of the move.
					int mx = dx == 0 ? 0 : GuidelineUtil.NextGridStep(r.Left, r.Right, _gridIntervalLp, dx > 0);
					int my = dy == 0 ? 0 : GuidelineUtil.NextGridStep(r.Top, r.Bottom, _gridIntervalLp, dy > 0);
					x.MoveTo(mx, my);
				} else {
					x.MoveTo(dx, dy);
				}
			});
			ObjectsMoving?.Invoke(this, EventArgs.Empty);
			SetModified(false);

			IsRerenderRequired.Value = true;
		}

		private void MoveTableCell(MovingDirection direction, bool isShiftDown) {
			if (SelectedTableObj == null || SelectedCells.Count == 0) {
				return;
			}

			// The first selected cell is the fixed anchor of a Shift range, and the last selected
			// cell is the end that moves.
			ITableCell startCell = SelectedCells[0];

			ITableCell currentCell = SelectedCells[^1];
			Point currentAddress = currentCell.Address;

			switch (direction) {
				case MovingDirection.Up:
					// Up and Left step one address back, which can land inside a merged cell; Down
					// and Right step past the current cell's span. A cell at (2,1) spanning 2
					// columns moves Right to X = 4.
					currentAddress.Y -= 1;
					break;
				case MovingDirection.Down:
					currentAddress.Y += currentCell.Span.Height;
					break;
				case MovingDirection.Left:
					currentAddress.X -= 1;
					break;
				case MovingDirection.Right:
					currentAddress.X += currentCell.Span.Width;
					break;
			}

			currentCell = SelectedTableObj.GetCell(currentAddress);
			// A null cell means the step left the table, so the selection stays as it is.
			if (currentCell == null) {
				return;
			}

			if (isShiftDown) {
				SelectedCells.ClearAndAddRange(GetRangeCells(SelectedTableObj, startCell, currentCell));
			} else {
				SelectedCells.ClearAndAdd(currentCell);
			}

			IsRerenderRequired.Value = true;
		}

		private void MoveCaret(MovingDirection direction, bool withShift, bool withCtrl) {
			// Any value other than the six handled directions throws, and the caret move is only
			// sent when a listener is registered.
			var inputKey = direction switch {
				MovingDirection.Up => InputKey.Up,
				MovingDirection.Down => InputKey.Down,
				MovingDirection.Left => InputKey.Left,
				MovingDirection.Right => InputKey.Right,
				MovingDirection.Home => InputKey.Home,
				MovingDirection.End => InputKey.End,
				_ => throw new ArgumentOutOfRangeException(nameof(direction))
			};

			_moveCaretOnEditingTextNotify?.Invoke(inputKey, withShift, withCtrl);
			IsRerenderRequired.Value = true;
		}

		/// <summary>
		/// SelectedDatabaseRecordNumbers holds 0-based numbers, while _lbx.DatabaseRecordNo is
		/// 1-based, so only the first selected record is applied, plus one. An empty selection
		/// leaves the current record in place.
		/// </summary>
		private void ChangeRecordNo(object sender, NotifyCollectionChangedEventArgs e) {
			if (SelectedDatabaseRecordNumbers.Count == 0) {
				return;
			}

			_undoManager.IgnoringRegisterUndoPointAction(() => {
				_lbx.DatabaseRecordNo = SelectedDatabaseRecordNumbers[0] + 1;
				UpdateDateTimesData();
				UpdateMergeObjectsData();
			});
		}

		/// <summary>
		/// The result starts with the anchor cell and ends with the end cell. The box covers both
		/// cells including their spans: an anchor at (1,1) and an end at (3,2) spanning 2 columns
		/// give columns 1 to 4 and rows 1 to 2.
		/// </summary>
		private static List<ITableCell> GetRangeCells(ITableObj tableObj, ITableCell startcell, ITableCell endCell) {
			var result = new List<ITableCell> {startcell};

			if (startcell.Address != endCell.Address) {
				result.Add(endCell);
			}

			int left = Math.Min(startcell.Address.X, endCell.Address.X);
			int right = Math.Max(startcell.Address.X + startcell.Span.Width - 1, endCell.Address.X + endCell.Span.Width - 1);
			int top = Math.Min(startcell.Address.Y, endCell.Address.Y);
			int bottom = Math.Max(startcell.Address.Y + startcell.Span.Height - 1, endCell.Address.Y + endCell.Span.Height - 1);

			for (int x = left; x <= right; x++) {
				for (int y = top; y <= bottom; y++) {
					ITableCell cell = tableObj?.GetCell(new Point(x, y));

					// A merged cell can be found at several addresses, so cells are compared by
					// their own Address to add each one only once.
					if (cell != null && result.All(x => x.Address != cell.Address)) {
						// Keep the end cell at the tail so repeated Shift+arrow
						// extensions expand from the newest range endpoint.
						result.Insert(result.Count - 1, cell);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Checks in a fixed order: insert-text modes, shape creation, the label-length bar, free
		/// cutlines, cells of a table under the pointer, non-table objects, an active resize, and
		/// then handles of the selected objects. If none match, it falls back to Center when a
		/// movable non-table object was hit, and to Nowhere otherwise.
		/// </summary>
		public MouseCursorType SuitableCursorType(Point dpPoint) {
			if (CurrentState == ILbxObjectHandler.State.SelectedToInsertHorizontalText) {
				return MouseCursorType.IBeam;
			}

			if (CurrentState == ILbxObjectHandler.State.SelectedToInsertVerticalText) {
				return MouseCursorType.IBeam4Vertical;
			}

			if (IsCreatingShape) {
				return MouseCursorType.Cross;
			}

			PtObjectHandle handle = HandleType.Nowhere;
			Point lpPoint = _dpToLpConverter.Invoke(dpPoint);

			IPtObj obj = _lbx.ObjectAt(lpPoint);

			if (CanChangeLabelLength) {
				// A hit is within 5 device pixels of the right edge of _labelResizeRect in
				// landscape, or of its bottom edge in portrait.
				bool landscapeResizeBarHit = Math.Abs(dpPoint.X - _labelResizeRect.Width) <= 5 &&
				                             dpPoint.Y >= 0 &&
				                             dpPoint.Y <= _labelResizeRect.Height;
				bool portraitResizeBarHit = Math.Abs(dpPoint.Y - _labelResizeRect.Height) <= 5 &&
				                            dpPoint.X >= 0 &&
				                            dpPoint.X <= _labelResizeRect.Width;

				if (CurrentTapeState != ILbxObjectHandler.TapeState.ResizingTapeLength) {
					// An existing object takes priority over the outer resize bar.
					if (obj == null &&
					    !IsObjectMoving &&
					    CurrentCutlineState == ILbxObjectHandler.CutlineState.None) {
						if (landscapeResizeBarHit && !IsLbxPortrait.Value) {
							CurrentTapeState = ILbxObjectHandler.TapeState.SelectingTapeLength;
							return MouseCursorType.Vertical;
						}
						if (portraitResizeBarHit && IsLbxPortrait.Value) {
							CurrentTapeState = ILbxObjectHandler.TapeState.SelectingTapeLength;
							return MouseCursorType.Horizontal;
						}
					}
					// Any pass that misses the bar resets the tape state, so hover arming is
					// recomputed on every call.
					CurrentTapeState = ILbxObjectHandler.TapeState.None;
				} else {
					// Once active, keep the appropriate arrow while resizing.
					if (CurrentTapeState == ILbxObjectHandler.TapeState.ResizingTapeLength) {
						return _selectingHandle.Handle switch {
							HandleType.Right => MouseCursorType.Vertical,
							HandleType.Bottom => MouseCursorType.Horizontal,
							_ => MouseCursorType.Default
						};
					}
				}
			}

			// Cutline positions are fetched in sheet-move mode when the label length is not
			// automatic. Each position is converted to device space through the Y of a converted
			// rectangle, and the hit band reaches 15 device pixels before the origin.
			bool isFreeCutlinesSheetMoveMode = !_lbx.IsAutoLength;
			int[] freeCutlines = _lbx.GetFreeCutlines(isFreeCutlinesSheetMoveMode);

			if (freeCutlines != null) {
				foreach (int freecutpos in freeCutlines) {
					int dpCutLinePos = _lpToDpConverter.Invoke(new Rectangle(0, freecutpos, 0, 0)).Y;

					bool namelabelWidthHandleHit = Math.Abs(dpPoint.X - dpCutLinePos) <= 5 &&
					                               dpPoint.Y >= -15 &&
					                               dpPoint.Y <= _labelResizeRect.Height;
					bool namelabelHeightHandleHit = Math.Abs(dpPoint.Y - dpCutLinePos) <= 5 &&
					                                dpPoint.X >= -15 &&
					                                dpPoint.X <= _labelResizeRect.Width;

					if (CurrentCutlineState != ILbxObjectHandler.CutlineState.MovingCutline) {
						if (obj == null &&
						    !IsObjectMoving &&
						    CurrentTapeState == ILbxObjectHandler.TapeState.None) {
							if (namelabelWidthHandleHit && !IsLbxPortrait.Value) {
								CurrentCutlineState = ILbxObjectHandler.CutlineState.SelectingCutline;
								return MouseCursorType.Vertical;
							}
							if (namelabelHeightHandleHit && IsLbxPortrait.Value) {
								CurrentCutlineState = ILbxObjectHandler.CutlineState.SelectingCutline;
								return MouseCursorType.Horizontal;
							}
						}
						// Reset for each cutline that is missed; a later cutline in the loop can
						// still hit and return.
						CurrentCutlineState = ILbxObjectHandler.CutlineState.None;
					} else {
						if (CurrentCutlineState == ILbxObjectHandler.CutlineState.MovingCutline) {
							return _lbx.IsPortrait ? MouseCursorType.Horizontal : MouseCursorType.Vertical;
						}
					}
				}
			}

			// Inside a table, an empty editable cell still presents insertion state
			// even when the table object itself is the only non-null hit result.
			if (obj != null) {
				if (PtObjectUtil.AsTableObj(obj) is { } tableObj) {
					if (_getTextClickBehavior?.Invoke() == TextClickBehavior.Edit) {
						ITableCell tableCell = tableObj.GetCellAt(lpPoint);

						if (tableCell != null) {
							IPtObj cellObj = tableCell.GetObject();

							if (cellObj == null) {
								return MouseCursorType.IBeam;
							}

							if (cellObj is ITextObj cellTextObj && IsEditable(cellTextObj)) {
								return IsTextObjDisplayedVertically(cellTextObj)
									? MouseCursorType.IBeam4Vertical
									: MouseCursorType.IBeam;
							}
						}
					}
				}
			}

			// An immovable object gets Default. A text body under the pointer gets an I-beam when
			// clicks edit text, or when that same object is the only selection and is being
			// edited. Otherwise handle becomes Center.
			if (obj != null && PtObjectUtil.AsTableObj(obj) == null) {
				if (!obj.CanMove) {
					// No interaction.
					return MouseCursorType.Default;
				}

				// The text click behavior controls whether a click can start editing.
				if (_getTextClickBehavior?.Invoke() == TextClickBehavior.Edit) {
					var textObj = obj as ITextObj;

					if (textObj != null &&
					    IsEditable(textObj) &&
					    HitTest(obj, lpPoint) == HandleType.Nowhere) {
						return IsTextObjDisplayedVertically(textObj)
							? MouseCursorType.IBeam4Vertical
							: MouseCursorType.IBeam;
					}
				}

				var textObj2 = obj as ITextObj;

				if (textObj2 != null &&
				    SelectedObjects.Count == 1 &&
				    SelectedObjects[0].Equals(obj)) {
					if (CurrentState == ILbxObjectHandler.State.EditingText ||
					    CurrentState == ILbxObjectHandler.State.DraggingOnEditingText) {
						if (HitTest(obj, lpPoint) == HandleType.Nowhere) {
							return IsTextObjDisplayedVertically(textObj2)
								? MouseCursorType.IBeam4Vertical
								: MouseCursorType.IBeam;
						}
					}
				}

				handle = HandleType.Center;
			}

			// During a resize, the grabbed handle's cursor wins over whatever lies under the
			// pointer.
			if (CurrentState == ILbxObjectHandler.State.ResizingObjects ||
			    CurrentState == ILbxObjectHandler.State.DraggingEditingTextToResize) {
				if (_selectingHandle != HandleType.Nowhere) {
					return _selectingHandle.CursorType;
				}
			}

			// Only the handles of movable selected objects are tested, and the first one that hits
			// decides the cursor.
			foreach (IPtObj selectedObj in SelectedObjects.Where(x => x.CanMove)) {
				PtObjectHandle hitHandle = HitTest(selectedObj, lpPoint);

				if (hitHandle == HandleType.TableBorderH ||
				    hitHandle == HandleType.TableBorderV) {
					// A table border counts only when a table is selected; otherwise the cursor is
					// Default.
					if (SelectedTableObj == null) {
						return MouseCursorType.Default;
					}

					// While editing text, keep the plain cursor on table borders.
					if (CurrentState == ILbxObjectHandler.State.EditingText ||
					    CurrentState == ILbxObjectHandler.State.DraggingOnEditingText) {
						return MouseCursorType.Default;
					}
				}

				if (hitHandle == HandleType.TableCell) {
					if (_getTextClickBehavior?.Invoke() == TextClickBehavior.Edit) {
						ITableObj tableObj = PtObjectUtil.AsTableObj(selectedObj);

						if (tableObj != null) {
							ITableCell tableCell = tableObj.GetCellAt(lpPoint);

							if (tableCell != null) {
								IPtObj cellObj = tableCell.GetObject();

								if (cellObj == null) {
									return MouseCursorType.IBeam;
								}

								if (cellObj is ITextObj cellTextObj && IsEditable(cellTextObj)) {
									return (IsTextObjDisplayedVertically(cellTextObj)
										? MouseCursorType.IBeam4Vertical
										: MouseCursorType.IBeam);
								}
							}
						}
					}
				}

				if (hitHandle != HandleType.Nowhere) {
					return hitHandle.CursorType;
				}
			}

			return handle.CursorType;
		}

		/// <summary>
		/// Text reads vertically when it is vertical at 0 or 180 degrees, or horizontal but turned
		/// 90 or 270 degrees. Any other angle returns false.
		/// </summary>
		private static bool IsTextObjDisplayedVertically(ITextObj textObj) {
			int angle = textObj.GetPosProperty().Angle;

			if (textObj.IsVertical && (angle == 0 || angle == 180)) return true;
			if (!textObj.IsVertical && (angle == 90 || angle == 270)) return true;

			return false;
		}

		/// <summary>
		/// When true, FocusView does nothing.
		/// </summary>
		public bool IsExternalInputFocused { get; set; }

		public void FocusView() {
			// Focus is not requested while focus moves are prevented or an outside input has
			// focus.
			if (_preventFocusMoving || IsExternalInputFocused) {
				return;
			}

			// Reset first so that the request is raised even if it is already set.
			IsFocusRequired.Value = false;
			IsFocusRequired.Value = true;
		}

		/// <summary>
		/// Width and height can be negative for lines drawn left or up. An oversized axis is
		/// clamped to _objectLpMaxSize and the other axis is scaled by the same ratio, and the
		/// origin moves so the end point stays fixed. With a limit of 1000, (0,0,1500,300) becomes
		/// (500,100,1000,200).
		/// </summary>
		private void LimitLineObjectSize(ref Rectangle targetRectangle) {
			// Prevent render cost problem when user creates very large line
			if (targetRectangle.Width > _objectLpMaxSize.Width || targetRectangle.Width < -_objectLpMaxSize.Width) {
				int modifyWidth = targetRectangle.Width > 0
					? targetRectangle.Width - _objectLpMaxSize.Width
					: targetRectangle.Width + _objectLpMaxSize.Width;
				// Integer division truncates, so the scaled axis can be off by one unit. Both
				// operands have the same sign, so the result keeps the sign of the height.
				int modifyHeight = targetRectangle.Height * modifyWidth / targetRectangle.Width;

				targetRectangle.Offset(modifyWidth, modifyHeight);
				targetRectangle.Width -= modifyWidth;
				targetRectangle.Height -= modifyHeight;
			}

			// Runs on the width already adjusted above. Because the magnitude exceeds the limit,
			// the height is non-zero here.
			if (targetRectangle.Height > _objectLpMaxSize.Height || targetRectangle.Height < -_objectLpMaxSize.Height) {
				int modifyHeight = targetRectangle.Height > 0
					? targetRectangle.Height - _objectLpMaxSize.Height
					: targetRectangle.Height + _objectLpMaxSize.Height;
				int modifyWidth = targetRectangle.Width * modifyHeight / targetRectangle.Height;

				targetRectangle.Offset(modifyWidth, modifyHeight);
				targetRectangle.Height -= modifyHeight;
				targetRectangle.Width -= modifyWidth;
			}
		}

		public int CurrentLayoutSheetIndex {
			get => (int)_lbx.CurrentLayoutSheetIndex;
			set {
				// A value equal to the current index, or outside 0 to sheet count minus 1, is
				// ignored. A valid change registers no undo point and calls SelectedSheetChanged.
				if (CurrentLayoutSheetIndex == value || value < 0 || value > _lbx.GetLayoutSheetNameList().Length - 1) {
					return;
				}

				_lbx.CurrentLayoutSheetIndex = (uint)value;
				SelectedSheetChanged();
			}
		}

		public string CurrentLayoutSheetName {
			get => _lbx.CurrentLayoutSheetName;
			set {
				if (_lbx.CurrentLayoutSheetName == value) {
					return;
				}

				// Unlike the index setter, renaming registers an undo point first, and the new
				// name is also copied into SheetNames at the current index.
				_undoManager.RegisterUndoPoint();
				_lbx.CurrentLayoutSheetName = value;
				SheetNames[CurrentLayoutSheetIndex] = value;
			}
		}
	}
}
