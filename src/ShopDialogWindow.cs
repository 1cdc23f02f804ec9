public class ShopDialogWindow : DialogWindow {
}
