public class OrderDialogWindow : DialogWindow {
}
