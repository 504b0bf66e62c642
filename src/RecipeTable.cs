/*
 * Asset holding the authored recipe list and an id-keyed lookup built from it when the asset is
 * enabled.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Server/Database/RecipeTable")]
public class RecipeTable : SerializedScriptableObject
{
    public Dictionary<string, CraftingRecipe> RecipeDictionary => this.recipeDictionary;

    [SerializeField]
    private List<CraftingRecipe> recipes = new List<CraftingRecipe>();
    private Dictionary<string, CraftingRecipe> recipeDictionary = new Dictionary<string, CraftingRecipe>();

    private void OnEnable()
    {
        // Rebuilt on each enable, replacing the old map; a duplicate RecipeId makes ToDictionary
        // throw.
        this.recipeDictionary = this.recipes.ToDictionary(recipe => recipe.RecipeId, recipe => recipe);
    }
}
