/*
 * Runtime inventory of weapon templates, graded parts and finished weapons, recreated empty on
 * each OnEnable. Part and weapon records are structs with Ids. The id-aware inventories give each
 * new record one above the highest Id and look records up by Id, not by position. GradePart swaps
 * a part for a regraded copy that keeps its Id, and CreateWeapon averages the part grades into one
 * weapon and consumes the parts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface Result
{
    int Id { get; set; }
}

public struct WeaponPartResult : Result
{
    public int Id { get; set; }

    public WeaponPart Template;
    public Weapon.Grade SmithingGrade;
    public Weapon.Grade SharpeningGrade;
    /// <summary>
    /// Takes the lower enum value of the two grades: values 3 and 1 give 1.
    /// </summary>
    public Weapon.Grade Grade => (Weapon.Grade) Mathf.Min ((int) SmithingGrade, (int) SharpeningGrade);
    public bool IsSharp => SmithingGrade > Weapon.Grade.None && SharpeningGrade > Weapon.Grade.None;
}

public struct WeaponResult : Result
{
    public int Id { get; set; }

    public Weapon Template;
    public Weapon.Grade Grade;
}

[CreateAssetMenu (menuName = "Managers/InventoryManager")]
public class InventoryManager : Manager<InventoryManager>
{
    public AInventory<Weapon> Templates;
    public AInventory<WeaponPartResult> Parts;
    public AInventory<WeaponResult> Weapons;

    public Weapon[] AxeTemplates => GetTemplatesByType (Weapon.Type.Axe);
    public Weapon[] HammerTemplates => GetTemplatesByType (Weapon.Type.Hammer);
    public Weapon[] ShieldTemplates => GetTemplatesByType (Weapon.Type.Shield);
    public Weapon[] SpearTemplates => GetTemplatesByType (Weapon.Type.Spear);
    public Weapon[] SwordTemplates => GetTemplatesByType (Weapon.Type.Sword);

    private class _Templates : AInventory<Weapon> { }
    private class _Parts : AInventoryWithIds<WeaponPartResult> { }
    private class _Weapons : AInventoryWithIds<WeaponResult> { }

    private void OnEnable ()
    {
        Templates = new _Templates ();
        Parts = new _Parts ();
        Weapons = new _Weapons ();
    }

    public void GradePart (WeaponPartResult part, Weapon.Grade grade)
    {
        // Remove compares whole structs, so it finds the stored record only if every field
        // matches.
        if (part.Id > 0) Parts.Remove (part);

        // The scene name picks which grade changes; in any other scene the part is re-added
        // unchanged.
        switch (Manager<GameManager>.SO.SceneName)
        {
            case "Smithing":
                part.SmithingGrade = grade;
                break;
            case "Sharpening":
                part.SharpeningGrade = grade;
                break;
        }

        Parts.Add (part);
    }

    public void CreateWeapon (Weapon weapon, WeaponPartResult[] parts)
    {
        // A single part from another weapon rejects the whole set, and nothing is removed or
        // created.
        if (parts.Any (part => part.Template.Weapon != weapon))
        {
            return;
        }

        // The integer average rounds down: values 2, 3 and 3 sum to 8, and 8 / 3 gives 2.
        var total = parts.Select (part => (int) part.Grade).Aggregate (0, (sum, n) => sum + n);
        var result = total / parts.Length;

        foreach (var part in parts)
        {
            Parts.Remove (part);
        }

        Weapons.Add (new WeaponResult {
            Template = weapon,
            Grade = (Weapon.Grade) result
        });
    }

    Weapon[] GetTemplatesByType(Weapon.Type type)
    {
        return Templates.Where (template => template.WeaponType == type).ToArray ();
    }

    public abstract class AInventory<T> : IEnumerable<T>
    {
        protected List<T> objs;

        public AInventory ()
        {
            objs = new List<T> ();
        }

        public int Count => objs.Count;

        public virtual T this[int i]
        {
            // Indexes at or past Count give the default value instead of throwing.
            get => i < objs.Count ? objs[i] : default;
        }

        public virtual T Add (T obj)
        {
            if (objs.Contains (obj)) return default;

            objs.Add (obj);
            return obj;
        }

        public virtual void Remove (T obj)
        {
            objs.Remove (obj);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator ()
        {
            return objs.GetEnumerator ();
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return objs.GetEnumerator ();
        }
    }

    private abstract class AInventoryWithIds<T> : AInventory<T> where T : Result
    {
        /// <summary>
        /// Looks a record up by Id; an unknown Id gives the default value.
        /// </summary>
        public override T this[int id] => objs.FirstOrDefault ((obj) => obj.Id == id);

        public override T Add (T obj)
        {
            // Example: stored Ids 1, 2 and 5 give the new record Id 6. Mathf.Max of an empty array
            // is 0, so the first record gets Id 1. Records that already have a positive Id keep
            // it.
            if (obj.Id <= 0)
                obj.Id = 1 + Mathf.Max (objs.Select (o => o.Id).ToArray ());

            return base.Add (obj);
        }
    }
}
