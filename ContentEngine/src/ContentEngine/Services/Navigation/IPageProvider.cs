/*
 * Declares what a page provider offers: an ID, argument validation, page building and its argument
 * type.
 */
using System;



namespace ContentEngine.Services.Navigation
{
    public interface IPageProvider
    {
        string ID { get;}
        bool ValidateArgs(PageArgs args);
        NavigationPage GetPage(PageArgs args);        
        Type GetPageArgsType();
    }
}
