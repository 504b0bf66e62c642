/*
 * Holds the crafting recipes fetched from the server in a reactive collection and forwards craft
 * requests. LoadDatabase replaces the whole collection with recipes built from the server
 * response, resolving each item id through the item system. RequestCraftRecipe sends one craft
 * request. On success it hands the success callback to the item collection's refresh; on any other
 * code it passes the error code to the failure callback.
 */
using System;
using System.Linq;
using NetworkMessages;
using PuzzleMMOServer;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

[CreateAssetMenu(menuName = "Item/CraftingRecipeCollection")]
public class CraftingRecipeCollection : SerializedScriptableObject
{
    [SerializeField]
    private ItemCollection itemCollection;

    [ShowInInspector]
    private ReactiveCollection<CraftingRecipe> craftingRecipes = new ReactiveCollection<CraftingRecipe>();

    /// <summary>
    /// Exposes the same instance, so subscribers see the Clear and each Add made during a reload.
    /// </summary>
    public ReactiveCollection<CraftingRecipe> CraftingRecipes => craftingRecipes;
    
    public void RequestCraftRecipe(string craftRecipeId, Action onSuccess, Action<ErrorCode> onFail)
    {
        Networking.GameServer.GetPlayerService().RequestCraftRecipe(craftRecipeId)
            .Subscribe(response =>
            {
                // The success callback goes to itemCollection.Refresh rather than being called
                // here, and a failed craft skips the refresh.
                if (response.ErrorCode == ErrorCode.Success)
                {
                    itemCollection.Refresh(onSuccess);
                }
                else
                {
                    onFail.Invoke(response.ErrorCode);
                }
            });
    }
    
    public IObservable<Unit> LoadDatabase()
    {
        // ContinueWith chains the parsing onto the response, so the returned observable emits only
        // after the collection has been rebuilt.
        return Networking.GameServer.GetPlayerService().RequestCraftingRecipes().ContinueWith(message =>
        {
            var recipesMessage = (CraftingRecipesResponse)message.Payload;
            
            // Cleared first, so a reload replaces the old recipes instead of appending to them.
            craftingRecipes.Clear();

            foreach (var recipeData in recipesMessage.CraftingRecipeList)
            {
                var currentRecipeData = recipeData;

                var recipe = new CraftingRecipe();
                recipe.RecipeId = currentRecipeData.RecipeId;
                recipe.CraftedItem = new CraftingItemEntry
                {
                    Item = Boot.Instance.ItemSystem.GetItem(currentRecipeData.CraftedItem.ItemId),
                    Qty = currentRecipeData.CraftedItem.Qty
                };

                // Required items keep the server's order and quantities, with one entry per server
                // entry.
                recipe.RequiredItems = currentRecipeData.RequiredItems.Select(requiredEntry => new CraftingItemEntry
                {
                    Item = Boot.Instance.ItemSystem.GetItem(requiredEntry.ItemId), 
                    Qty = requiredEntry.Qty
                }).ToList();
                    
                craftingRecipes.Add(recipe);
            }

            return Observable.ReturnUnit();
        });
    }
}
