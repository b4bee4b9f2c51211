/*
 * Starts the manager as a single-instance Windows Forms application and provides ReaderMenu, a
 * control that shows one row per card-reader Slot, each followed by its sub-rows. The owner loads
 * or updates the slot list, then reports card events for each Slot (inserted, available, removed,
 * error, unknown). Each event changes that reader row's state, and showing or hiding sub-rows
 * changes the vertical layout done by ArrangeNodes. The selection is kept in selectedNode:
 * ReaderNodeSelected highlights the chosen row, then raises ItemSelected with the slot, the menu
 * item type and whether a card is usable, or raises SelectionCleared when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using cz.ralnoria.telvator.pkcs11;
using System.Drawing;
using cz.ralnoria.telvator.utils.gui;

namespace cz.ralnoria.telvator.manager {
  static class Program {

    public static readonly string AppName = "TelvaTor 3 Manager";

    public static void ShowError(IWin32Window owner, string text){
      MessageBox.Show(owner, text, AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    [STAThread]
    static void Main()
    {
      // Both calls must run before any window is created, because
      // SetCompatibleTextRenderingDefault throws once a window exists.
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      TelvaTorApplication.RunSingleInstanceApplication(typeof(ManagerMain));
    }

  } //Program

  /// <summary>
  /// Carries the selected row's Slot, its ReaderMenuItem, and whether a ready card is behind it.
  /// </summary>
  public struct ReaderMenuItemSelectedEventArgs { 
    public readonly Slot Reader; 
    public readonly ReaderMenuItem MenuItem;
    public readonly bool CardPresent;
    public ReaderMenuItemSelectedEventArgs(Slot Reader, ReaderMenuItem MenuItem, bool CardPresent){
      this.Reader = Reader;
      this.MenuItem = MenuItem;
      this.CardPresent = CardPresent;
    }
  };

  public class ReaderMenu: System.Windows.Forms.Control {
    public event ReaderMenuItemSelectedEventHandler ItemSelected;
    public event ReaderSelectionClearedEventHandler SelectionCleared;


    public const int SubNodeOffsetX = 40;
    public const int ReaderNodeHeight = 55;
    public const int ReaderSubNodeHeight = 30;

    private List<ReaderNode> readerNodes = new List<ReaderNode>();

    //Close to Windows System Explorer
    public ReaderMenu(){
      this.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      Resize += new EventHandler(ReaderMenu_Resize);
      // These empty handlers keep both events non-null, so ReaderNodeSelected can raise them
      // without a null check.
      ItemSelected += delegate { };
      SelectionCleared += delegate { };
      this.BackColor = System.Drawing.SystemColors.Window;
    }

    /// <summary>
    /// Rows are anchored to both sides, so a resize changes their width and they are repainted.
    /// </summary>
    void ReaderMenu_Resize(object sender, EventArgs e){
      foreach(Control c in Controls)
        c.Invalidate();
    }

    private System.Windows.Forms.ImageList readerIcons;
    private string readerIconNoCard;
    private string readerIconReading;
    private string readerIconReady;
    private string readerIconUnknownCard;
    private string readerIconError;

    private ReaderMenuNode selectedNode = null;

    /// <summary>
    /// Every ReaderMenuNode child is told whether it is the selected one, so at most one row looks
    /// selected. Passing null deselects all rows and raises SelectionCleared.
    /// </summary>
    internal void ReaderNodeSelected(ReaderMenuNode node){
      foreach(Control c in Controls)
        if(c is ReaderMenuNode)
          ((ReaderMenuNode)c).SetSelected(node == c);
      selectedNode = node; { 
      bool cardPresent = false; 
      // A sub-row always counts as having a card. A reader row counts only in CARD_READY state.
      if(selectedNode is ReaderSubNode) cardPresent = true;
      if(selectedNode is ReaderNode && ((ReaderNode)selectedNode).State == ReaderNodeState.CARD_READY) cardPresent = true;
      if (selectedNode != null) ItemSelected(this, new ReaderMenuItemSelectedEventArgs(selectedNode.Slot,selectedNode.MenuItemType, cardPresent));
        else SelectionCleared(this, EventArgs.Empty);
        }
    }

    public System.Windows.Forms.ImageList ReaderIcons {
      get { return readerIcons; }
      set { readerIcons = value; }
    }
    public string ReaderIconError {
      get { return readerIconError; }
      set { readerIconError = value; }
    }
    public string ReaderIconUnknownCard {
      get { return readerIconUnknownCard; }
      set { readerIconUnknownCard = value; }
    }
    public string ReaderIconReady {
      get { return readerIconReady; }
      set { readerIconReady = value; }
    }
    public string ReaderIconReading {
      get { return readerIconReading; }
      set { readerIconReading = value; }
    }
    public string ReaderIconNoCard {
      get { return readerIconNoCard; }
      set { readerIconNoCard = value; }
    }

    /// <summary>
    /// Returns null when no ImageList is set or the state has no case. Otherwise the image is
    /// looked up by its configured key name.
    /// </summary>
    internal Image GetReaderStateImage(ReaderNodeState state){
      if(readerIcons == null) return null;
      switch(state){
        case ReaderNodeState.NO_CARD: return readerIcons.Images[readerIconNoCard];
        case ReaderNodeState.READING_CARD: return readerIcons.Images[readerIconReading];
        case ReaderNodeState.CARD_READY: return readerIcons.Images[readerIconReady];
        case ReaderNodeState.CARD_UNKOWN: return readerIcons.Images[readerIconUnknownCard];
        case ReaderNodeState.CARD_ERROR: return readerIcons.Images[readerIconError];
        default: return null;
      }
    }

    /// <summary>
    /// Rows stack from the top. For example, reader A with two visible sub-rows and then reader B
    /// gives A=0, subs 55 and 85, B=115, all sub-rows indented 40. Hidden sub-rows take no space.
    /// </summary>
    internal void ArrangeNodes(){
      int currentTop = 0;
      foreach(ReaderNode n in readerNodes){
        n.Left = 0;
        n.Top = currentTop;
        currentTop += ReaderNodeHeight;
        n.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        foreach(ReaderSubNode sub in n.SubNodes) if(sub.Visible){
          sub.Left = SubNodeOffsetX;
          sub.Top = currentTop;
          currentTop += ReaderSubNodeHeight;
          sub.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        }
      }
    }

    /// <summary>
    /// Every row is rebuilt. Each reader row is added before its own sub-rows, so Controls follows
    /// the display order.
    /// </summary>
    public void LoadReaders(Slot[] slots){
      readerNodes.Clear();
      for(int i = 0; i < slots.Length; i++)
        readerNodes.Add(new ReaderNode(this, slots[i]));
      Controls.Clear();
      foreach(ReaderNode n in readerNodes){
        this.Controls.Add(n); //Order of buttons is correct (IDE bug)
        Controls.AddRange(n.SubNodes);
      }
      ArrangeNodes();
    }

    public void UpdateSlotList(Slot[] slots){
      // Dictionary.Add throws ArgumentException if two slots share an Id.
      Dictionary<ulong, Slot> unmatchedSlots = new Dictionary<ulong, Slot>();
      foreach(Slot cr in slots) 
        unmatchedSlots.Add(cr.Id, cr);

      bool currentSlotRemoved = false;
      List<ReaderNode> newList = new List<ReaderNode>();
      // A known reader keeps its row and position but takes the new Slot object with the same Id.
      // An unknown reader's rows are disposed, and a flag is set if the selection was on that
      // slot.
      foreach(ReaderNode n in readerNodes) {
        if(unmatchedSlots.ContainsKey(n.Slot.Id)) {
          n.Slot = unmatchedSlots[n.Slot.Id];
          newList.Add(n);
          unmatchedSlots.Remove(n.Slot.Id);
        } else {
          if(selectedNode != null && selectedNode.Slot == n.Slot) currentSlotRemoved = true;
          // The rows of a reader that went away are disposed, with its sub-rows.
          foreach(ReaderSubNode sub in n.SubNodes) sub.Dispose();
          n.Dispose();
        }
      }
      // Slots still unmatched are readers the menu did not know yet.
      foreach(Slot s in slots)
        if(unmatchedSlots.ContainsKey(s.Id)) newList.Add(new ReaderNode(this, s));
      // Kept readers stay in their old order, and new readers are appended in input order.
      readerNodes = newList;

      Controls.Clear();
      foreach(ReaderNode n in readerNodes) {
        this.Controls.Add(n); //Order of buttons is correct (IDE bug)
        Controls.AddRange(n.SubNodes);
      }
      ArrangeNodes();

      // Selection is cleared only after the rows are rebuilt. This raises SelectionCleared.
      if(currentSlotRemoved)
        ReaderNodeSelected(null);
    }

    private ReaderNode AddReader(Slot s){
      ReaderNode rn = new ReaderNode(this, s);
      readerNodes.Add(rn);
      this.Controls.Add(rn); //Order of buttons is correct (IDE bug)
      this.Controls.AddRange(rn.SubNodes);
      ArrangeNodes();
      return rn;
    }

    public void ReselectCurrentItem(){
      ReaderNodeSelected(selectedNode);
    }

    private ReaderNode FindNodeForSlot(Slot s){
      foreach(ReaderNode rn in readerNodes)
        if(rn.Slot == s) return rn;
      return null;
    }

    /// <summary>
    /// Has no effect for a slot without a row. The reader row is reselected when nothing is
    /// selected or when it already was selected, so listeners get a fresh event with the card
    /// present.
    /// </summary>
    public void CardAvailable(Slot s, ReaderMenuItem items){
      ReaderNode n = FindNodeForSlot(s);
      if(n != null){
        n.State = ReaderNodeState.CARD_READY;
        n.ShowSubnodes(items);
        if(selectedNode == null || selectedNode == n)
          ReaderNodeSelected(n);
      }
    }
    public void CardRemoved(Slot s)
    {
      ReaderNode n = FindNodeForSlot(s);
      // Unlike CardAvailable, a missing row is created here.
      if (n == null) n = AddReader(s); 
      n.HideNodes();
      n.State = ReaderNodeState.NO_CARD;
      // The selection moves to the reader row when it was on that row or on a sub-row that is now
      // hidden.
      if(selectedNode != null && (selectedNode == n || (selectedNode is ReaderSubNode && !selectedNode.Visible)))
          ReaderNodeSelected(n);
    }

    public bool IsInInsertedState(Slot s){
      ReaderNode n = FindNodeForSlot(s);
      // True only while the card is being read, false for unknown slots.
      return n != null && n.State == ReaderNodeState.READING_CARD;
    }

    public void CardInserted(Slot s){
      ReaderNode n = FindNodeForSlot(s);
      if(n == null) n = AddReader(s);
      n.State = ReaderNodeState.READING_CARD;
    }

    public void CardError(Slot s){
      ReaderNode n = FindNodeForSlot(s);
      // Has no effect for slots without a row, the same as in CardUnknown.
      if(n != null) n.State = ReaderNodeState.CARD_ERROR;
    }

    public void CardUnknown(Slot s){
      ReaderNode n = FindNodeForSlot(s);
      if(n != null) n.State = ReaderNodeState.CARD_UNKOWN;
    }

  }

} //namespace
