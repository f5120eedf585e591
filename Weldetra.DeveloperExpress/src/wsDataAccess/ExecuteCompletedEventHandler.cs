namespace Weldetra.DeveloperExpress.wsDataAccess {

    /// <summary>Handles the completion of an asynchronous Execute call.</summary>
    public delegate void ExecuteCompletedEventHandler(object sender, ExecuteCompletedEventArgs e);
}
