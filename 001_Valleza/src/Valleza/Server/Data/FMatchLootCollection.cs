using System.Collections.Generic;

namespace Valleza.Server.Data
{
    /// <summary>
    /// What a match, a pack or a purchase gave the player: resources, recipes and cards, each with
    /// a count.
    /// </summary>
    public class FMatchLootCollection
    {
        public Dictionary<string, int> resources = new Dictionary<string, int>();
        public Dictionary<string, int> recipes = new Dictionary<string, int>();
        public Dictionary<FCard, int> cards = new Dictionary<FCard, int>();

        public void AddResource(string name, int count)
        {
            int held;
            resources.TryGetValue(name, out held);
            resources[name] = held + count;
        }

        public void AddRecipe(string name, int count)
        {
            int held;
            recipes.TryGetValue(name, out held);
            recipes[name] = held + count;
        }

        public void AddCard(FCard card, int count)
        {
            int held;
            cards.TryGetValue(card, out held);
            cards[card] = held + count;
        }

        /// <summary>
        /// Takes the server's list of names and counts: a resource's name counts as a resource, a
        /// card's as a card, any other name as a recipe. A null list adds nothing.
        /// </summary>
        public void FromPassableList(List<KeyValuePair<string, int>> items)
        {
            if (items == null)
                return;

            foreach (KeyValuePair<string, int> item in items)
            {
                FCard card;
                if (FApp.ResourceManager.GetType(item.Key) != null)
                    AddResource(item.Key, item.Value);
                else if ((card = FApp.CardManager.GetCard(item.Key)) != null)
                    AddCard(card, item.Value);
                else
                    AddRecipe(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Every item by name and count; a card counts under its name.
        /// </summary>
        public Dictionary<string, int> ToDictionary()
        {
            Dictionary<string, int> all = new Dictionary<string, int>(resources);
            foreach (KeyValuePair<string, int> recipe in recipes)
            {
                all[recipe.Key] = recipe.Value;
            }
            foreach (KeyValuePair<FCard, int> card in cards)
            {
                all[card.Key.Name] = card.Value;
            }
            return all;
        }
    }
}
