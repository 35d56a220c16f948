/*
 * Plain data for one list entry: a title, a Store with an IsStore flag, and an application text
 * type.
 */
using System;
using Torrito.Mobile.Afvalapp.Models;

namespace Torrito.Mobile.Afvalapp
{
  public class RecycleItem
  {
    public string Title { get; set; }
    public bool IsStore { get; set; }
    public Store Store { get; set; }
    public ApplicationTextType Type { get; set; }
  }
}
