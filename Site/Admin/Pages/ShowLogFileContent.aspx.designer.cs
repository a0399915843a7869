public partial class Admin_Pages_ShowLogFileContent {
}
