public class SellDialogWindow : DialogWindow {
}
